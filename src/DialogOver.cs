/*
 * Builds the end-of-game summary: UpdateData turns the board result, or a supplied override, into
 * an outcome code, sets the title and sound, and adds to MenuController's outcome and capture
 * totals. It computes an experience figure from a base value plus captures, the inTime value and
 * check counts. It then saves menu data, clears the stored single-device game and awards coins.
 * For online games at levels "b" or "p" it increments per-outcome and experience counters and
 * uploads them through Connector. Awake publishes the instance through Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogOver : MonoBehaviour
{
    public static DialogOver Instance;
    public Text titleOver;
    public Text time;
    public Text exp;
    public Text move;
    public Text piTek;
    public Text pawn;
    public Text bishop;
    public Text knight;
    public Text rock;
    public Text queen;
    public Text chess;
    public Text bechess;
    public Transform itemRank;
    public Transform loading;

    [HideInInspector]
    public bool wasOverGame = false;
    [HideInInspector]
    public int intExp = 400;

    void Awake()
    {
        Instance = this;
    }

    public void UpdateData(BoardState state, int stateTime = -1)
    {
        int rateEXP = 0;
        GameManager.Instance.PauseCount();

        // Codes follow the titles below: 0 loss, 1 win, 2 stalemate, 3 repetition, 4 surrender; -1
        // stays when the state is none of the four handled and no override is given, landing in
        // the timeout branch.
        int stateGame = -1;

        switch (state)
        {
            case BoardState.WhiteMate:
                if (GameManager.Instance.mySide == FEN.BLACK)
                    stateGame = 1;
                else
                    stateGame = 0;
                break;
            case BoardState.BlackMate:
                if (GameManager.Instance.mySide == FEN.WHITE)
                    stateGame = 1;
                else
                    stateGame = 0;
                break;
            case BoardState.StaleMate: stateGame = 2; break;
            case BoardState.Repetition: stateGame = 3; break;
        }

        // A supplied stateTime replaces the board-derived code, so a caller can force 4 or any
        // unhandled value, which falls to the timeout branch.
        if (stateTime != -1)
        {
            stateGame = stateTime;
        }

        switch (stateGame)
        {
            case 0:
                titleOver.text = Translator.Text("STATE_LOSER");
                intExp = -200;
                AudioController.Instance.PlaySound(GameManager.Instance.clipLose, false);
                MenuController.Instance.alLose++;
                rateEXP = 0;
                break;
            case 1:
                titleOver.text = Translator.Text("STATE_WINNER");
                AudioController.Instance.PlaySound(GameManager.Instance.clipWin, false);
                MenuController.Instance.alWin++;
                rateEXP = 50;
                break;
            case 2:
                titleOver.text = Translator.Text("STATE_DRAW");
                intExp /= 2;
                AudioController.Instance.PlaySound(GameManager.Instance.clipDraw, false);
                MenuController.Instance.alDraw += 1;
                rateEXP = 25;
                break;
            case 3:
                titleOver.text = Translator.Text("STATE_REPE");
                intExp /= 2;
                AudioController.Instance.PlaySound(GameManager.Instance.clipDraw, false);
                MenuController.Instance.alDraw += 1;
                rateEXP = 25;
                break;
            case 4:
                if (GameManager.Instance.isSurrender)
                {
                    intExp = -200;
                    MenuController.Instance.alSurr++;
                    titleOver.text = Translator.Text("STATE_SURR");
                    rateEXP = 0;
                }
                else
                {
                    // Switching the code to 1 makes the online counters below record this under
                    // the win key instead of 4.
                    stateGame = 1;
                    MenuController.Instance.alWin++;
                    titleOver.text = Translator.Text("STATE_BE_SURR");
                    rateEXP = 50;
                }
                AudioController.Instance.PlaySound(GameManager.Instance.clipDraw, false);
                break;
            default:
                titleOver.text = Translator.Text("STATE_TIMEOUT");
                // With allowControl set the base and coins are zeroed, but the capture, time and
                // check bonuses below are still added.
                if (GameManager.Instance.allowControl)
                {
                    rateEXP = 0; intExp = 0;
                }
                else
                    rateEXP = 50;
                AudioController.Instance.PlaySound(GameManager.Instance.clipDraw, false);
                break;
        }

        // Clamping here also stops a negative inTime from reducing the experience sum further
        // down.
        if (MenuController.Instance.inTime < 0)
            MenuController.Instance.inTime = 0;

        // For example inTime 125 gives 2 minutes and 5 seconds, shown as 2:05.
        int minutes = Mathf.FloorToInt(MenuController.Instance.inTime / 60F);
        int seconds = Mathf.FloorToInt(MenuController.Instance.inTime - minutes * 60);
        time.text = string.Format("{0:0}:{1:00}", minutes, seconds);

        move.text = MenuController.Instance.inMove.ToString();

        piTek.text = (MenuController.Instance.inPawn +
                MenuController.Instance.inBishop +
                MenuController.Instance.inKnight +
                MenuController.Instance.inRock +
                MenuController.Instance.inQueen).ToString();

        pawn.text = MenuController.Instance.inPawn.ToString();
        bishop.text = MenuController.Instance.inBishop.ToString();
        knight.text = MenuController.Instance.inKnight.ToString();
        rock.text = MenuController.Instance.inRock.ToString();
        queen.text = MenuController.Instance.inQueen.ToString();

        chess.text = MenuController.Instance.inChess.ToString();
        bechess.text = MenuController.Instance.inBeChess.ToString();

        // Capture counts join the running totals before SaveData, while the experience sum is only
        // computed afterwards.
        MenuController.Instance.alPawn += MenuController.Instance.inPawn;
        MenuController.Instance.alBishop += MenuController.Instance.inBishop;
        MenuController.Instance.alKnight += MenuController.Instance.inKnight;
        MenuController.Instance.alRock += MenuController.Instance.inRock;
        MenuController.Instance.alQueen += MenuController.Instance.inQueen;

        MenuController.Instance.SaveData();

        // Weights are 1 per pawn, 3 per bishop or knight, 5 per inRock and 7 per queen; a win from
        // 400 with 2 pawns, 1 knight, 1 queen, inTime 125 and 3 checks against 1 received gives
        // 400+12+125+20 = 557.
        intExp += MenuController.Instance.inPawn +
                (MenuController.Instance.inBishop + MenuController.Instance.inKnight) * 3 +
                (MenuController.Instance.inRock) * 5 +
                (MenuController.Instance.inQueen) * 7;

        intExp += (int)MenuController.Instance.inTime;

        intExp += (MenuController.Instance.inChess - MenuController.Instance.inBeChess) * 10;

        if (intExp < 0)
            exp.text = intExp.ToString();
        else
            exp.text = "+" + intExp;

        // Games on one device clear their saved board so a finished match cannot be resumed.
        if (MenuController.Instance.typeGame == TypePlay.None || MenuController.Instance.typeGame == TypePlay.Single ||
            MenuController.Instance.typeGame == TypePlay.Two)
            PlayerPrefs.SetString("DATA_GAME", string.Empty);

        // rateEXP is the coin award: 50 for a win, an opponent's surrender or a timeout without
        // allowControl, 25 for stalemate or repetition, otherwise 0.
        MenuController.Instance.GetCoins(rateEXP, false);

        if (MenuController.Instance.typeGame == TypePlay.FakeOnline ||
            MenuController.Instance.typeGame == TypePlay.Online)
        {
            if (MenuController.Instance.lvOnline == "b" ||
                MenuController.Instance.lvOnline == "p")
            {
                int statusTime = 0;
                int expTime = 0;

                // Counters are stored under the outcome code as key; a value that fails to parse
                // leaves 0, so the first stored count is 1.
                int.TryParse(MenuController.ReadString(stateGame.ToString()), out statusTime);
                int.TryParse(MenuController.ReadString("EXP"), out expTime);

                MenuController.SaveString(stateGame.ToString(), (statusTime + 1).ToString());
                MenuController.SaveString("EXP", (expTime + intExp).ToString());

                // The uploaded figures are the same incremented values just saved locally.
                Connector.Instance.UploadData(stateGame, statusTime + 1, expTime + intExp, false);
            }
        }
        wasOverGame = true;
    }
}
