/*
 * Builds each game scene in code and registers the builders by scene name with SceneManager. Every
 * builder creates its roots inactive and adds components with Add, which runs Fill so empty
 * serialized Unity-object fields get blank objects. It then sets what the scripts need beyond
 * blanks and activates the roots last, so Awake and Start see filled fields. Assets creates one
 * persistent, inactive holder with the services, piece prefabs, maps and avatars. Login, Lobby and
 * Match call it first and share its lists through static fields. List templates follow a panel,
 * list, row layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes of the game, built from code: a blank object for every field that holds a Unity
/// object, and what the scripts need beyond blanks (templates, piece sets, maps, the objects that
/// persist). Prefabs are kept under an inactive holder, as assets are.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Cell objects are placed on this layer, and Match gives GameManager the matching mask 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    public const int CellLayer = 8;
    /// <summary>
    /// Holder of all prefabs, kept across scene loads. It also serves as the built-once flag of
    /// Assets.
    /// </summary>
    static GameObject assets;
    /// <summary>
    /// The services object, handed to LoginController on every login.
    /// </summary>
    static Transform gameController;
    /// <summary>
    /// Built by Assets and assigned to the SelectPlayerController in Login and Lobby.
    /// </summary>
    static List<PieceSide> armies;
    static List<Map> maps;
    static List<Avata> avatars;
    /// <summary>
    /// The login's SelectPlayerController, created on the first Login and reused by later ones.
    /// </summary>
    static SelectPlayerController spc;

    public static void Register()
    {
        // These names are the ones passed to SceneManager.LoadScene. Program loads "Trademark"
        // first, and the Trademark scene's sceneLoad names "Login".
        SceneManager.Register("Trademark", Trademark);
        SceneManager.Register("Login", Login);
        SceneManager.Register("LobbyScene", Lobby);
        SceneManager.Register("GameScene", Match);
        SceneManager.Register("Preview", Preview.Build);
    }

    #region Helpers
    /// <summary>
    /// A new object, inactive until its scene is built, so Awake sees filled fields.
    /// </summary>
    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Fill runs right after AddComponent. The builders add components under inactive roots, where
    /// Unity delays Awake until activation, so Awake sees the blanks.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component
    {
        var component = go.AddComponent<T>();
        Fill(component);
        return component;
    }

    /// <summary>
    /// Fills each empty serialized field that holds a Unity object with a blank one, as a child
    /// named after the field.
    /// </summary>
    public static void Fill(Component component, GameObject holder = null)
    {
        // Walks from the component's own type up through its base classes, stopping at
        // MonoBehaviour, so Unity's own fields are never touched. DeclaredOnly makes each level
        // list only its own fields, so private fields of base classes are still reached.
        for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // The same rule Unity uses to serialize: a field counts if it is public or marked
                // [SerializeField], and not [NonSerialized].
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsDefined(typeof(NonSerializedAttribute)))
                {
                    continue;
                }
                var value = field.GetValue(component);
                // A Unity object counts as set only while alive, by Unity's overloaded comparison.
                // Other values count as set when not null, so an assigned list or string is kept.
                if (value is UnityEngine.Object o ? o != null : value != null)
                {
                    continue;
                }
                // With a holder, blanks are created under it instead of under the component's own
                // object. This is how Login, Lobby and Match put widget blanks under their scene
                // or UI root.
                var blank = Blank(field.FieldType, field.Name, holder ?? component.gameObject);
                if (blank != null)
                {
                    field.SetValue(component, blank);
                }
            }
        }
    }

    static object Blank(Type type, string name, GameObject owner)
    {
        if (type.Assembly != typeof(GameObject).Assembly)
        {
            // Types outside the Unity engine assembly get a blank only when they are a List<>,
            // which becomes an empty list. Anything else, such as a string or a plain class, stays
            // null.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type) : null;
        }
        // Each blank has a holder of its own, as a scene's widgets do.
        if (type == typeof(GameObject))
        {
            // A field named icon gives the chain iconHolder/icon under the owner. A Transform
            // field gets that child's transform, and a Component field gets a new component of the
            // exact field type on it.
            return Child(Child(owner, name + "Holder"), name);
        }
        if (type == typeof(Transform))
        {
            return Child(Child(owner, name + "Holder"), name).transform;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            return Child(Child(owner, name + "Holder"), name).AddComponent(type);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract)
        {
            // Other concrete Unity objects, such as a Material field, are made through a
            // parameterless constructor, public or not, and named after the field.
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        return null;
    }

    /// <summary>
    /// A template row of a list: an object with its script, inactive until the list clones it.
    /// </summary>
    static T Template<T>(GameObject parent, string name) where T : Component
    {
        // The panel is 800 by 480 units, and the row sits under the list object, so the list's
        // contents are reached through row.transform.parent, as Lobby does for the map list.
        var panel = Child(parent, name + "Panel");
        panel.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 480);
        var list = Child(panel, name + "List");
        list.AddComponent<RectTransform>();
        var row = Add<T>(Child(list, name));
        // The template itself stays inactive, after Add has filled its fields.
        row.gameObject.SetActive(false);
        return row;
    }

    /// <summary>
    /// The scene's wiring of a settings panel: each toggle calls the owner's ChangeSetting.
    /// </summary>
    static void Wire(Component owner)
    {
        // Only public fields are seen, and each must already hold a Toggle, so Fill has to run
        // before Wire. The listener ignores the new value and sends ChangeSetting to every script
        // on the owner's object.
        foreach (var field in owner.GetType().GetFields())
        {
            if (field.FieldType == typeof(Toggle))
            {
                ((Toggle)field.GetValue(owner)).onValueChanged.AddListener(on => owner.gameObject.SendMessage("ChangeSetting"));
            }
        }
    }

    static void Fade(GameObject root)
    {
        var fade = Child(root, "Fade");
        fade.AddComponent<CanvasGroup>();
        // Each scene gets a Fade child carrying a CanvasGroup next to the Fade script.
        Add<Fade>(fade);
    }

    static Camera MainCamera(GameObject root)
    {
        var go = Child(root, "Main Camera");
        // Camera.main looks for this tag, so Program's Tap projects cells through this camera.
        go.tag = "MainCamera";
        go.AddComponent<Skybox>();
        go.AddComponent<Animator>();
        return go.AddComponent<Camera>();
    }
    #endregion

    #region Assets
    /// <summary>
    /// The prefabs, built once: the service root, two armies, the maps and the avatars.
    /// </summary>
    static void Assets()
    {
        // Unity's bool conversion is false while the holder is null or destroyed, so the prefabs
        // are built once and reused by every later scene.
        if (assets)
        {
            return;
        }
        assets = Root("Assets");
        // The holder stays inactive as well as persistent, so none of the prefabs stored here runs
        // its scripts.
        UnityEngine.Object.DontDestroyOnLoad(assets);

        var services = Child(assets, "GameController");
        var audio = Add<AudioController>(services);
        Add<Connector>(services);
        Add<FacebookController>(services);
        Add<ADSController>(services);
        Add<Recorder>(services);
        Add<PhotonManager>(services);
        Add<DebugController>(services);
        Add<OnlineNotification>(services);
        // Unimgpicker gets a child object of its own under the services.
        Add<Kakera.Unimgpicker>(Child(services, "Unimgpicker"));
        gameController = services.transform;

        armies = new List<PieceSide>();
        // Each of the two armies gets six prefabs, named army plus kind such as KnightsKing or
        // VikingsPawn, collected in one PieceSet.
        foreach (string army in new[] { "Knights", "Vikings" })
        {
            var set = new PieceSet();
            set.King = Piece(army, "King");
            set.Queen = Piece(army, "Queen");
            set.Rook = Piece(army, "Rook");
            set.Knight = Piece(army, "Knight");
            set.Bishop = Piece(army, "Bishop");
            set.Pawn = Piece(army, "Pawn");
            armies.Add(new PieceSide { Name = army, Description = army, Unlocked = true, PieceSet = set });
        }

        maps = new List<Map>();
        var sailboat = Child(assets, "Sailboat");
        var boat = Add<TurnOffSailboat>(sailboat);
        // objectMain was filled with a blank GameObject by Add. It is then given the physics
        // components and a Hull child.
        boat.objectMain.AddComponent<Rigidbody>();
        boat.objectMain.AddComponent<Boyancy>();
        boat.objectMain.AddComponent<BoxCollider>();
        Child(boat.objectMain, "Hull");
        var arena = Child(assets, "Arena");
        Add<TurnOffArena>(arena);
        var floatLand = Child(assets, "FloatLand");
        // objectFloat is likewise a blank from Add. FloatingObject goes on it through Add, so its
        // own fields are filled too.
        Add<FloatingObject>(Add<TurnOffFloatLand>(floatLand).objectFloat);
        foreach (var map in new[] { sailboat, arena, floatLand })
        {
            // Every map points at its prefab's transform and uses the trigger "Play". Each gets
            // white light plus a fresh skybox material and sprite.
            maps.Add(new Map { name = map.name, transform = map.transform, trigerName = "Play", lightColor = Color.white, skyBox = new Material(), sprite = new Sprite() });
        }

        avatars = new List<Avata>();
        foreach (AvataType type in new[] { AvataType.Male, AvataType.Female, AvataType.Male, AvataType.Other })
        {
            // avatars.Count is read before Add, so the names run Male 0, Female 1, Male 2, Other
            // 3, and the sprites Avatar0 to Avatar3.
            avatars.Add(new Avata { name = type + " " + avatars.Count, avataType = type, sprite = new Sprite { name = "Avatar" + avatars.Count } });
        }
    }

    /// <summary>
    /// A piece prefab: Piece and SparepartController (one part slot with two part models, the
    /// second worn and the first for sale, not sold for pawns; one skill), the model child with
    /// SupportAnimator and Animator, and the 2D icon.
    /// </summary>
    static Transform Piece(string army, string kind)
    {
        // Piece prefabs and their part models sit directly under the inactive asset holder.
        var go = Child(assets, army + kind);
        var model = Child(go, "Model");
        model.AddComponent<Animator>();
        Add<SupportAnimator>(model);
        var piece = Add<Piece>(go);
        piece.effectWeapon = new List<GameObject>();
        var parts = go.AddComponent<SparepartController>();
        parts.Name = army + kind;
        // The slot mounts parts on a Mount child of the model, and CanSee is false only for pawns.
        var slot = new SparepartPiece { Name = "Weapon", Sparepart = Sparepart.Weapon, Parent = Child(model, "Mount").transform, CanSee = kind != "Pawn", SparepartItem = new List<SparepartItem>() };
        for (int i = 0; i < 2; i++)
        {
            var part = Child(assets, army + kind + "Weapon" + i);
            part.AddComponent<MeshRenderer>();
            part.AddComponent<ItemSparepart>();
            // For i = 0 the part costs 100 and is neither owned nor used; for i = 1 it costs 0 and
            // is owned and in use. Both are listed in the shop.
            slot.SparepartItem.Add(new SparepartItem { Name = "Weapon " + i, Transform = part.transform, Price = (1 - i) * 100, Owned = i == 1, Using = i == 1, InShop = true });
        }
        parts.pieceSparepart = new List<SparepartPiece> { slot };
        parts.pieceSkill = new List<SparepartSkill> { new SparepartSkill { Name = "Fire", Price = 50, InShop = true, pathGif = string.Empty } };
        // Fill runs only after the lists are assigned, so it keeps them and blanks only what is
        // still empty.
        Fill(parts);
        // The body's material is named after the army.
        Child(model, "Body").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = army };
        model.AddComponent<SkinnedMeshBaker>();
        return go.transform;
    }
    #endregion

    #region Scenes
    static void Trademark()
    {
        var root = Root("Trademark");
        // The Trademark scene names Login as the scene that follows it.
        var mark = Add<Trademark>(root);
        mark.sceneLoad = "Login";
        Fade(root);
        root.SetActive(true);
    }

    static void Login()
    {
        Assets();
        var root = Root("Login");
        // LoginController sits on a root of its own, outside the scene root.
        var login = Root("LoginController").AddComponent<LoginController>();
        login.gameController = gameController;
        // The carrier is built once under the asset holder and reused, so it survives later scene
        // loads.
        login.spc = spc ? spc : (spc = Spc(Child(assets, "Armies")));
        login.itemAcc = Template<ItemAcc>(root, "ItemAcc").gameObject;
        // Blanks for the login's empty fields go under the scene root rather than the controller's
        // object.
        Fill(login, root);
        Fade(root);
        root.SetActive(true);
        // The controller is activated after the scene root, so its Awake finds the widgets and the
        // fade already active.
        login.gameObject.SetActive(true);
    }

    /// <summary>
    /// An inactive SelectPlayerController that only carries the armies, for the login's sync; an
    /// asset, so the lobby's sync still reads it.
    /// </summary>
    static SelectPlayerController Spc(GameObject holder)
    {
        holder.SetActive(false);
        var spc = holder.AddComponent<SelectPlayerController>();
        spc.SidePiece = armies;
        return spc;
    }

    /// <summary>
    /// The lobby's managers are kept into the match; its widgets belong to the scene.
    /// </summary>
    static void Lobby()
    {
        Assets();
        var root = Root("Lobby");
        var ui = Root("LobbyUI");
        var menu = root.AddComponent<MenuController>();
        // isSever is set before activation, so the PlayerUI wakes with it.
        menu.playerUI = Add<PlayerUI>(Child(ui, "PlayerUI"));
        menu.playerUI.isSever = true;
        // playerUI is kept because it is already set, and the other blanks go under the UI root.
        // These include rewardMonthObj, which then gets an Animator and starts hidden.
        Fill(menu, ui);
        menu.rewardMonthObj.AddComponent<Animator>();
        menu.rewardMonthObj.SetActive(false);

        var select = root.AddComponent<SelectPlayerController>();
        select.SidePiece = armies;
        select.playerMap = maps;
        select.playerAvata = avatars;
        select.itemAvata = Template<ItemAvata>(ui, "ItemAvata").gameObject;
        select.itemsSide = Template<ItemSide>(ui, "ItemSide").gameObject;
        select.itemsSide.AddComponent<LayoutElement>();
        select.itemShop = Template<ItemShop>(ui, "ItemShop").gameObject;
        select.itemMap = Template<ItemMap>(ui, "ItemMap").gameObject;
        // The lists and templates assigned above are kept by Fill. parent3DShop is one of the
        // blanks Fill creates, and the next line makes it rotate on its own.
        Fill(select, ui);
        select.parent3DShop.gameObject.AddComponent<RotateControl>().autoRotate = true;
        // The map template's parent is its List object, which gets a grid layout and snapping. The
        // list's parent, the panel, gets the ScrollRect.
        var mapList = select.itemMap.transform.parent.gameObject;
        mapList.transform.parent.gameObject.AddComponent<ScrollRect>();
        mapList.AddComponent<GridLayoutGroup>();
        mapList.AddComponent<GridSnap>();

        var ranking = root.AddComponent<RankingController>();
        var rank = Template<ItemRank>(ui, "ItemRank").gameObject;
        rank.AddComponent<Image>();
        ranking.itemRank = rank.transform;
        Fill(ranking, ui);
        // Fill has already put an empty list here; it is replaced with three named sprites.
        ranking.spriteTop = new List<Sprite> { new Sprite { name = "Gold" }, new Sprite { name = "Silver" }, new Sprite { name = "Bronze" } };
        var rooms = root.AddComponent<RoomViewerController>();
        var room = Template<ItemRoom>(ui, "ItemRoom").gameObject;
        room.AddComponent<Image>();
        room.AddComponent<Button>();
        rooms.itemRoom = room.transform;
        Fill(rooms, ui);
        var news = Child(ui, "News");
        news.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 30);
        var ticker = news.AddComponent<NotificationInGame>();
        var mes = Child(news, "ItemMes");
        mes.AddComponent<RectTransform>();
        mes.AddComponent<Text>();
        mes.SetActive(false);
        ticker.itemMes = mes;

        MainCamera(ui);
        Fade(ui);
        // The UI root activates before the controllers' root, so the widgets wake first.
        ui.SetActive(true);
        root.SetActive(true);
    }

    static void Match()
    {
        Assets();
        var root = Root("Match");
        var camera = MainCamera(root);
        // The camera starts 9 up and 9 back from the board centre, looking at it. CameraController
        // is then added as a filled component.
        camera.transform.position = new Vector3(0, 9, -9);
        camera.transform.LookAt(Vector3.zero);
        Add<CameraController>(camera.gameObject);

        var board = Child(root, "Board");
        var cell = Child(board, "Cell");
        // The single Cell object is on CellLayer. It carries hidden Guide and Mark children, a
        // sprite child and a flat box collider.
        cell.layer = CellLayer;
        Child(cell, "Guide").SetActive(false);
        Child(cell, "Mark").SetActive(false);
        var cellController = Add<CellController>(cell);
        cellController.Cell2D = Child(cell, "Cell2D").AddComponent<SpriteRenderer>();
        cell.AddComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1);
        cell.transform.localPosition = new Vector3(-3.5f, 0, -3.5f);

        // GameManager gets the cell, offset, mask, coin and map objects before Fill, so only the
        // remaining fields become blanks.
        var manager = root.AddComponent<GameManager>();
        manager.cellObj = cell.transform;
        manager.offset = new Vector3(-1, 0, -1);
        manager.CellLayerMask = 1 << CellLayer;
        manager.spriteCoin = new List<Sprite> { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        var coin = Child(root, "EffectCoin");
        coin.AddComponent<Animator>();
        Add<EffectCoin>(coin);
        coin.SetActive(false);
        manager.effectCoin = coin;
        var map2D = Child(root, "Map2D");
        map2D.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 300);
        map2D.AddComponent<RawImage>();
        manager.map2D = map2D.transform;
        // Wire must follow Fill, because it reads the toggles that Fill created.
        Fill(manager);
        Wire(manager);
        manager.checkTitle.gameObject.AddComponent<GradientText>();
        // A Camera is added to the camera2D blank and given to the Pixelation on Map2D. The same
        // object gets an orthographic ResetAspect.
        map2D.AddComponent<Pixelation>().cam = manager.camera2D.gameObject.AddComponent<Camera>();
        manager.camera2D.gameObject.AddComponent<ResetAspect>().projection = CameraProjection.Orthographic;

        var chat = root.AddComponent<ChatController>();
        foreach (var row in new[] { "itemChat", "itemForm", "itemFormFace" })
        {
            var item = Child(Child(Child(root, row + "Panel"), row + "List"), row);
            // The public ChatController field named exactly like the string takes the row's
            // transform. Each row sits under a panel and list of the same name.
            typeof(ChatController).GetField(row).SetValue(chat, item.transform);
        }
        Add<ItemForm>(chat.itemFormFace.gameObject);
        foreach (var side in new[] { "itemShowFaceSever", "itemShowFaceClient" })
        {
            var bubble = Child(Child(root, side + "Holder"), side);
            bubble.AddComponent<Animator>();
            Child(bubble, "Face").AddComponent<Image>();
            Child(bubble, "Phrase").AddComponent<Text>();
            bubble.AddComponent<ChatFace>();
            // The two face bubbles start hidden under their holders.
            bubble.SetActive(false);
            typeof(ChatController).GetField(side).SetValue(chat, bubble.transform);
        }
        // Fill runs only after the rows and bubbles are set, and then blanks the rest.
        Fill(chat);
        Add<DialogOver>(Child(root, "DialogOver"));
        Fade(root);
        root.SetActive(true);
    }
    #endregion
}
