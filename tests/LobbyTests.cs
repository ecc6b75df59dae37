/*
 * Drives the lobby through Play: after Play.ToLobby, each test runs script lines such as "call
 * X.Method arg", "wait n" and "show X.field", then inspects the scene's objects. Row picks the nth
 * object of a type, and Shop takes the SparepartController on the first child of the 3D shop
 * parent. Saved progress lives in strings under MenuController.SaveString and ReadString. Tests
 * seed these strings before UpdateShopData reads them, or read them back after a purchase.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby's choices: avatars, armies and the shop, maps; then the saved part and skill
    /// strings read back and the price checks.
    /// </summary>
    public class LobbyTests
    {
        static T Row<T>(int n) where T : Object
        {
            // The index is only meaningful if FindObjectsOfType returns the rows in a stable
            // order.
            return Object.FindObjectsOfType<T>()[n];
        }

        static SparepartController Shop()
        {
            return SelectPlayerController.Instance.parent3DShop.GetChild(0).GetComponent<SparepartController>();
        }

        [Fact]
        public void AvatarFilteredChosenAndKept()
        {
            Play.ToLobby();
            // The Female filter leaves a single avatar row, while the Male filter at the end shows
            // two.
            Play.Run("call SelectPlayerController.UpdateAvataData Female");
            Assert.Single(Object.FindObjectsOfType<ItemAvata>());
            // Clicking chooses the avatar. Reloading the lobby and waiting checks that the choice
            // survives the scene change.
            Play.Run("call ItemAvata.OnClick", "call Fade.ChangeScene LobbyScene", "wait 3");
            // A run of show lines returns "path = value" lines joined by newlines.
            Assert.Equal("SelectPlayerController.avataSelected = 1\nPlayerUI.Avatar.sprite = Avatar1",
                Play.Run("show SelectPlayerController.avataSelected", "show PlayerUI.Avatar.sprite"));
            Play.Run("call SelectPlayerController.UpdateAvataData Male");
            Assert.Equal(2, Object.FindObjectsOfType<ItemAvata>().Length);
        }

        /// <summary>
        /// The Vikings' king: try the part for sale, too few coins, buy, use, the row pressed
        /// scraps it and puts it on again; kept in the lobby and worn in the match.
        /// </summary>
        [Fact]
        public void PartBoughtUsedScrappedAndWornInMatch()
        {
            Play.ToLobby();
            Assert.Equal(16, Row<ItemSide>(1).parent3D.childCount);
            Row<ItemSide>(1).OnClick();
            // After the wait the rows exist. Try puts the part on the first slot's mount as its
            // last child.
            Play.Run("wait 1", "call ItemShop.Try");
            var mount = Shop().pieceSparepart[0].Parent;
            Assert.Equal("VikingsKingWeapon0(Clone)", mount.GetChild(mount.childCount - 1).name);
            Play.Run("call ItemShop.Buy");
            // Buying without enough coins writes the refusal into the row's price text instead.
            Assert.Equal("Not enough coins", Row<ItemShop>(0).price.text);
            // 150 coins, and then 50 left after the purchase (checked after the reload), means the
            // part costs 100.
            Play.Run("call MenuController.GetCoins 150", "call ItemShop.Buy", "call ItemShop.Use");
            Assert.Equal(1, Row<ItemShop>(0).parent.childCount);
            // Pressing the row scraps the worn part and empties the mount; pressing it again puts
            // the part back.
            Play.Run("call ItemShop.OnClick");
            Assert.Equal(0, mount.childCount);
            Play.Run("call ItemShop.OnClick", "call Fade.ChangeScene LobbyScene", "wait 3");
            Row<ItemSide>(1).OnClick();
            Play.Run("wait 1");
            // After the reload the row reads "Using" and the balance is still 50.
            Assert.Equal("Using 50", Row<ItemShop>(0).price.text + " " + MenuController.Instance.coinCount);
            // Starts a match; PieceObj[4] is taken as the king, and it must wear the bought part
            // on its first slot.
            Play.Run("call MenuController.ChangeTypeGame 1", "call SelectPlayerController.CreateGame", "wait 3");
            var king = GameManager.Instance.PieceObj[4].GetComponent<SparepartController>();
            Assert.Equal("VikingsKingWeapon0(Clone)", king.pieceSparepart[0].Parent.GetChild(0).name);
        }

        [Fact]
        public void SkillBoughtThenUsed()
        {
            Play.ToLobby();
            // 50 coins buys the skill and leaves 0. Using it saves "0" under SkillKnightsPawn,
            // which matches the skill price of 50 in PriceChecks.
            Play.Run("call MenuController.GetCoins 50", "call SelectPlayerController.UpdateShopData 0", "wait 1", "call ItemShop.Buy", "call ItemShop.Use");
            Assert.Equal("0 0", MenuController.ReadString("SkillKnightsPawn") + " " + MenuController.Instance.coinCount);
        }

        [Fact]
        public void ChosenMapIsTheMatchMap()
        {
            Play.ToLobby();
            Play.Run("call SelectPlayerController.UpdateMapData");
            // The third map row is chosen; the match must then contain the FloatLand clone, found
            // through its TurnOffFloatLand component.
            Row<ItemMap>(2).OnClick();
            Play.Run("call MenuController.ChangeTypeGame 1", "call SelectPlayerController.CreateGame", "wait 3");
            Assert.Equal("FloatLand(Clone)", Row<TurnOffFloatLand>(0).name);
        }

        /// <summary>
        /// Saved strings (parts in use, parts owned, skill in use, skills owned) as the shop
        /// reads them back; a skill owned but not in use stays owned.
        /// </summary>
        [Theory]
        [InlineData("0;", "11;", "", "1;", "KnightsKingWeapon0(Clone)", true, true, false)]
        [InlineData("x;", "01;", "0", "1;", "", false, true, true)]
        public void SavedStringsReadBack(string use, string own, string skill, string skillOwn, string worn, bool owned0, bool skillOwned, bool skillUsing)
        {
            Play.ToLobby();
            MenuController.SaveString("KnightsKing", use);
            MenuController.SaveString("DataKnightsKing", own);
            MenuController.SaveString("SkillKnightsKing", skill);
            MenuController.SaveString("SkillDataKnightsKing", skillOwn);
            Play.Run("call SelectPlayerController.UpdateShopData 5", "wait 1");
            var spc = Shop();
            var mount = spc.pieceSparepart[0].Parent;
            // Names of the mount's children joined by commas; an empty string means nothing is
            // worn.
            Assert.Equal(worn, string.Join(",", mount.Cast<Transform>().Select(t => t.name)));
            Assert.Equal(owned0, spc.pieceSparepart[0].SparepartItem[0].Owned);
            Assert.Equal(skillOwned, spc.pieceSkill[0].Owned);
            Assert.Equal(skillUsing, spc.pieceSkill[0].Using);
        }

        /// <summary>
        /// Saved parts against the slots a piece has now: two slots added since hold nothing and
        /// can be tried; the pawn's hidden slot keeps only the saved choice.
        /// </summary>
        [Fact]
        public void SavedPartsFitTheSlotsOfNow()
        {
            Play.ToLobby();
            MenuController.SaveString("KnightsKing", "x;");
            MenuController.SaveString("DataKnightsKing", "01;");
            MenuController.SaveString("KnightsPawn", "0;");
            MenuController.SaveString("DataKnightsPawn", "11;");
            var king = SelectPlayerController.Instance.SidePiece[0].PieceSet.King.GetComponent<SparepartController>();
            var slot = king.pieceSparepart[0];
            // Adds two slots that share the first slot's mount and items, so the king has three
            // slots while its saved strings describe one.
            king.pieceSparepart.Add(new SparepartPiece { Parent = slot.Parent, SparepartItem = slot.SparepartItem });
            king.pieceSparepart.Add(new SparepartPiece { Parent = slot.Parent, SparepartItem = slot.SparepartItem });
            Play.Run("call SelectPlayerController.UpdateShopData 5", "wait 1");
            // Tries the part in the row whose i is 2, which CheckSperapart(2, 0) then reports as
            // set.
            Object.FindObjectsOfType<ItemShop>().First(row => row.i == 2).Try();
            Assert.True(Shop().CheckSperapart(2, 0));
            Play.Run("call SelectPlayerController.UpdateShopData 0", "wait 1");
            // Saving the pawn after loading must write back its saved "0;" unchanged.
            Shop().SaveSparepart();
            Assert.Equal("0;", MenuController.ReadString("KnightsPawn"));
        }

        [Theory]
        [InlineData(49, false, false, false)]
        [InlineData(50, false, false, true)]
        [InlineData(100, false, true, true)]
        [InlineData(0, true, true, true)]
        public void PriceChecks(int coins, bool owned, bool part, bool skill)
        {
            Play.ToLobby();
            Play.Run("call MenuController.GetCoins " + coins, "call SelectPlayerController.UpdateShopData 5", "wait 1");
            var spc = Shop();
            // Overrides the ownership read from the saved strings, so only the coin count and this
            // flag decide the checks.
            spc.pieceSparepart[0].SparepartItem[0].Owned = owned;
            spc.pieceSkill[0].Owned = owned;
            Assert.Equal(part, spc.CheckPrice(0, 0));
            Assert.Equal(skill, spc.CheckSkillPrice(0));
        }
    }
}
