// The two scenes, "menu" and "match", as their scene files would lay them out: objects, tags, layers, serialized
// fields and button events. Positions of UI are pixels from the centre of a 1080 x 1920 screen.
using System.Linq;
using SummonersLeague;
using SummonersLeague.Menu;
using SummonersLeague.Menu.Onboarding;
using SummonersLeague.Onboarding.Tutorial;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Host.Build;
using Grid = SummonersLeague.Menu.Grid;

namespace Host
{
    /// <summary>
    /// Builds the two scenes from code, placing each object, tag, layer and serialized field that
    /// the game's scripts look up.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Builds the menu scene under one canvas. The main-screen, map and deck panels share the
        /// "Panels" parent; onboarding, overlay, info screen and animation layer are siblings of
        /// "Menu". The canvas is activated only after every field is set.
        /// </summary>
        public static void Menu()
        {
            var canvas = Canvas("MenuCanvas", typeof(MainMenuManager));
            Label(canvas, "Loading", 0, 0, "Loading...").gameObject.AddComponent<DisableOnStart>();
            var menu = UI(canvas, "Menu", 0, 0, 1080, 1920);
            var panels = UI(menu, "Panels", 0, 0, 1080, 1920);

            // The campaign map: one point per map point of the data, the tutorial first.
            var mapPanel = Panel(panels, "Map", MenuPanel.Type.Map, typeof(Map));
            // The map scrolls inside a 1000 x 1200 window over content 2000 tall; horizontal
            // scrolling is turned off.
            var scroll = UI(mapPanel, "MapScroll", 0, 0, 1000, 1200, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.horizontal = false;
            scroll.content = (RectTransform)UI(scroll, "Content", 0, 0, 1000, 2000).transform;
            var points = UI(scroll.content, "Points", 0, 0, 1000, 2000);
            // n is read once. With empty map data no points are made, and the later steps run over
            // an empty "Points" parent.
            for (int i = 0, n = SummonersLeague.Menu.Map.mapData.Count; i < n; i++)
            {
                // Spreads the points evenly over the middle 1800 of the 2000-tall content, bottom
                // to top, each at the centre of its share. With n = 4, point 0 sits at -900 + 1800
                // * 0.5 / 4 = -675 and point 3 at 675, leaving 100 clear at each end.
                var point = Img(points, "Point" + i, 0, -900 + 1800f * (i + 0.5f) / n, 150, 150).gameObject.AddComponent<MapPoint>();
                // Labels are 1-based, so Point0 shows "1".
                Label(point, "Label", 0, 0, (i + 1).ToString(), 150, 150);
                Fields(point, "pointImage", point.GetComponent<Image>(), "lockedSprite", Art("locked"), "unlockedSprite", Art("unlocked"), "currentSprite", Art("current"));
            }
            // The same ScrollRect goes to the panel's MenuSwiping and, just below, to Map.
            Set(mapPanel.GetComponent<MenuSwiping>(), "scroll", scroll);
            var map = mapPanel.GetComponent<Map>();
            // Besides the scroll parts, Map gets a title label, the start button's transform, an
            // opponent picture and a selection marker, which all hang off the map panel.
            Fields(map, "mapScroll", scroll, "mapScrollContent", scroll.content, "mapPointsParent", points, "mapTitle", Label(mapPanel, "Title", 0, 800),
                "startButton", Btn(mapPanel, "StartButton", 0, -750, "Start", map, "OnStartButtonPressed").transform,
                "opponentPicture", Img(mapPanel, "Opponent", 350, 800, 200, 200), "selectedAnimation", Img(mapPanel, "Selected", 0, 0, 200, 200).transform);
            // The difficulty button sits near the lower-left corner of the map panel.
            Btn(mapPanel, "DifficultyButton", -350, -880, "Difficulty", map, "ToggleDifficultyLevel");

            var main = Panel(panels, "MainScreen", MenuPanel.Type.MainScreen);
            Label(main, "Title", 0, 600, "Summoner's League");
            Label(main, "Hint", 0, 450, "Swipe right for the map, left for your deck", 1000);
            // MyGridLayout is given a preferred child size of 600 x 200, which fits the three
            // buttons below stacked in its 600 x 600 area.
            var buttons = UI(main, "Buttons", 0, -200, 600, 600, typeof(MyGridLayout));
            buttons.GetComponent<MyGridLayout>().preferredSizeOfChildren = new Vector2(600, 200);
            // Targets MatchSetup.Instance on the persistent ScriptManager, which Program.Start
            // activates before it loads this scene.
            var play = Btn(buttons, "PlayButton", 0, 200, "Play", MatchSetup.Instance, "StartLastUnlockedMatch");
            play.gameObject.AddComponent<ButtonTransitionImage>();
            // ButtonTransitionImage has to be added first, so that GetComponent finds it for the
            // one-element images array.
            Set(play.gameObject.AddComponent<ButtonTransitions>(), "images", new[] { play.GetComponent<ButtonTransitionImage>() });
            Btn(buttons, "PlayOnlineButton", 0, 0, "Play online", MatchSetup.Instance, "StartMultiplayerMatch");
            Btn(buttons, "SettingsButton", 0, -200, "Settings", canvas.GetComponent<MainMenuManager>(), "OpenOverlay", Prefabs.Settings.transform);
            // Runs after all three buttons exist, so each child RectTransform of "Buttons" gets
            // its anchors and pivot set to (0, 0), the lower-left corner.
            foreach (RectTransform b in buttons.transform) b.anchorMin = b.anchorMax = b.pivot = Vector2.zero;

            var deck = Panel(panels, "SpellSelect", MenuPanel.Type.SpellSelect, typeof(SpellSelectPanel));
            Label(deck, "Title", 0, 850, "Your cards (tap to put in or take out of the deck)", 1000);
            // Collection grid on top (centre 250, 1000 tall), deck grid below (centre -650, 300
            // tall). Both are filled from the prefabs given here.
            Fields(deck.GetComponent<SpellSelectPanel>(), "spellCardGrid", UI(deck, "Cards", 0, 250, 1000, 1000, typeof(Grid)).GetComponent<Grid>(),
                "spellCardPrefab", Prefabs.MenuSpellCard.GetComponent<MenuSpellCard>(), "deckGrid", UI(deck, "Deck", 0, -650, 1000, 300, typeof(Grid)).GetComponent<Grid>(),
                "spellHexPrefab", Prefabs.SpellHex.GetComponent<SpellHex>(), "infoPanelPrefab", Prefabs.InfoPanel.GetComponent<SpellCardInfoPanel>());
            // Only the main screen is left active among the three panels.
            mapPanel.SetActive(false);
            deck.SetActive(false);

            // First run: design, colors, equipment and name of the player's summoner.
            var onboarding = UI(canvas, "Onboarding", 0, 0, 1080, 1920, typeof(OnboardingManager));
            // The selection screen holds the onboarding step panels. It is built from a list
            // prefab and a text-input prefab and placed in "Panels" with 20 between components.
            var selection = UI(onboarding, "SelectionScreen", 0, 0, 1080, 1920, typeof(SelectionScreen));
            var screen = selection.GetComponent<SelectionScreen>();
            Fields(screen, "selectionComponentPrefab", Prefabs.SelectionPanel.GetComponent<ComponentPanel>(), "stringInputComponentPrefab", Prefabs.StringInput.GetComponent<ComponentPanel>(),
                "componentPanelParent", UI(selection, "Panels", 0, 100, 1080, 800).transform, "componentOffset", 20f, "onboardingManager", onboarding.GetComponent<OnboardingManager>());
            Btn(selection, "BackButton", -250, -700, "Back", screen, "OnBack");
            Btn(selection, "NextButton", 250, -700, "Next", screen, "OnNext");
            // The selection screen starts hidden, with the onboarding manager holding a reference
            // to it.
            selection.SetActive(false);
            var preview = Child(onboarding, "SummonerPreview", new Vector3(0, 500));
            // Three parts of the preview summoner: body at the origin, hat one unit up, cape one
            // unit toward -z.
            Renderer body = Rend<MeshRenderer>(Child(preview, "Body", Vector3.zero)), hat = Rend<MeshRenderer>(Child(preview, "Hat", Vector3.up)), cape = Rend<MeshRenderer>(Child(preview, "Cape", Vector3.back));
            // The renderers are listed in the order body, hat, cape. Hat and cape also get their
            // own object lists.
            var designer = Fields(preview.AddComponent<SummonerDesigner>(), "UseBigTextures", true, "renderers", new[] { body, hat, cape }, "hatObjects", new[] { hat.gameObject }, "capeObjects", new[] { cape.gameObject });
            // The steps run design, colors, equipment, name. "menu" hands the onboarding manager
            // the menu object built above.
            Fields(onboarding.GetComponent<OnboardingManager>(), "selectionScreen", screen, "summonerDesigner", designer, "menu", menu,
                "onboardingSteps", new[] { ComponentPanel.Type.WizardDesign, ComponentPanel.Type.WizardColors, ComponentPanel.Type.WizardEquipment, ComponentPanel.Type.WizardName });

            var overlay = UI(canvas, "Overlay", 0, 0, 1080, 1920, typeof(Overlay));
            // The overlay is its own canvas area. It starts hidden, and MainMenuManager is given
            // it at the end.
            overlay.GetComponent<Overlay>().overlayCanvas = (RectTransform)overlay.transform;
            overlay.SetActive(false);
            var info = UI(canvas, "InfoScreen", 0, 0, 1080, 1920, typeof(InfoScreen));
            // The inner "Screen" is what hides. The outer InfoScreen object stays active so its
            // component keeps running.
            var infoScreen = UI(info, "Screen", 0, 0, 900, 600, typeof(Image));
            Btn(infoScreen, "OkButton", 0, -200, "OK", info.GetComponent<InfoScreen>(), "Hide");
            Fields(info.GetComponent<InfoScreen>(), "screen", infoScreen, "informationText", Label(infoScreen, "Text", 0, 100, "", 800, 300));
            infoScreen.SetActive(false);
            var layer = UI(canvas, "AnimationLayer", 0, 0, 1080, 1920, typeof(AnimationLayer));
            // A hidden template card. rewardTarget sits near the lower-right corner at (400,
            // -850).
            var rewardCard = Img(layer, "RewardCard", 0, 200, 300, 400).gameObject.AddComponent<RewardCard>();
            Set(rewardCard, "image", rewardCard.GetComponent<Image>());
            rewardCard.gameObject.SetActive(false);
            Fields(layer.GetComponent<AnimationLayer>(), "rewardCardTemplate", rewardCard, "rewardTarget", UI(layer, "RewardTarget", 400, -850, 100, 100).transform);

            // The panels are passed in the order map, main screen, deck.
            Fields(canvas.GetComponent<MainMenuManager>(), "panels", new[] { mapPanel, main, deck }.Select(p => p.GetComponent<MenuPanel>()).ToArray(), "overlay", overlay.GetComponent<Overlay>());
            // Activated last, once every serialized field in the scene holds its value.
            Activate(canvas);
        }

        /// <summary>
        /// Every menu panel is full-screen with MenuPanel and MenuSwiping. Extra components are
        /// added after panelType is set.
        /// </summary>
        static GameObject Panel(GameObject parent, string name, MenuPanel.Type type, params System.Type[] components)
        {
            var panel = UI(parent, name, 0, 0, 1080, 1920, typeof(MenuPanel), typeof(MenuSwiping));
            panel.GetComponent<MenuPanel>().panelType = type;
            foreach (var t in components) panel.AddComponent(t);
            return panel;
        }

        /// <summary>
        /// The sprite comes from the lower-cased name, so "DoubleTap" looks up "doubletap".
        /// </summary>
        static Transform Pointer(GameObject parent, string name)
        {
            var image = Img(parent, name, 0, 0);
            image.sprite = Art(name.ToLower());
            return image.transform;
        }

        /// <summary>
        /// Builds the match scene: networked game manager, camera rig, spawn points, ground,
        /// arenas, field zones, match UI and tutorial. The roots are activated together at the end,
        /// after their fields are set.
        /// </summary>
        public static void Match()
        {
            var gm = Root("GameManager", typeof(NetworkIdentity), typeof(MatchClock), typeof(GameManager));
            var perspective = Root("Client Perspective");
            // Sits at x = 16, behind the local player's spawn at x = 10. Pitched down 60 degrees
            // and turned -90 about y, it looks toward -x across the field.
            var camera = Child(perspective, "Main Camera", new Vector3(16, 23, 0), typeof(Camera), typeof(CameraMover));
            camera.tag = "MainCamera";
            camera.transform.rotation = Quaternion.Euler(60, -90, 0);
            var spawns = new[] { Root("LocalClientSpawn"), Root("RemoteClientSpawn"), Root("TutorialCastPosition"), Root("TutorialOpponentCastPosition") };
            for (int i = 0; i < spawns.Length; i++)
            {
                // Even indices go east and face -x, odd ones go west and face +x. Local (10, 0,
                // 0), remote (-10, 0, 0), tutorial casts at (6, 0, 0) and (-6, 0, 0); each faces
                // the middle.
                spawns[i].transform.position = new Vector3(i % 2 == 0 ? 1 : -1, 0, 0) * (i < 2 ? 10 : 6);
                spawns[i].transform.rotation = Quaternion.Euler(0, i % 2 == 0 ? -90 : 90, 0);
            }
            var ground = Root("Ground", typeof(BoxCollider));
            ground.tag = "Ground";
            ground.layer = LayerMask.NameToLayer("Ground");
            // A 30 x 1 x 16 box moved down by half its height, so its top is at y = 0 and it spans
            // x -15 to 15, past both spawns.
            Fields(ground.GetComponent<BoxCollider>(), "size", new Vector3(30, 1, 16), "center", Vector3.down * 0.5f);
            // The order must match ArenaType (ClassicArena, SnowArena), since
            // ArenaSwitcher.SetArena compares list index to the enum value.
            var arenas = new[] { Root("ClassicArena"), Root("SnowArena") };
            // The floor renderers are kept for the camera mover's renderersToFade below.
            var floors = arenas.Select(a => Rend<MeshRenderer>(Child(a, "Floor", Vector3.zero))).ToArray();
            Set(gm.GetComponent<GameManager>().ArenaHelper, "arenas", arenas);

            // The arrow rides on the cast indicator, shown and hidden with it; made before the zones so that its Start
            // (which waits for the match start) runs before ZoneManager's Start hides the indicator.
            var arrow = Root("TargetArrow", typeof(TargetArrow));
            // Zones of the field, the local player's side east (+x); their colliders give bounds only, out of raycasts.
            var zones = Root("ZoneManager", typeof(ZoneManager));
            var zoneManager = zones.GetComponent<ZoneManager>();
            // Each zone is a collider on the Ignore Raycast layer, stored in the ZoneManager field
            // of the same name, with a mesh child returned. A zone on z = 0 is 12 deep, others 6:
            // Mid_NorthWest at (-3, 3) covers x -6..0, z 0..6, and East_Area covers x 6..12, z
            // -6..6.
            MeshRenderer Zone(string name, float x, float z, float w)
            {
                var zone = Child(zones, name, new Vector3(x, 0, z), typeof(BoxCollider));
                zone.layer = LayerMask.NameToLayer("Ignore Raycast");
                zone.GetComponent<BoxCollider>().size = new Vector3(w, 0.2f, z == 0 ? 12 : 6);
                Set(zoneManager, name, zone.GetComponent<BoxCollider>());
                return Rend<MeshRenderer>(Child(zone, "Mesh", Vector3.zero));
            }
            MeshRenderer nw = Zone("Mid_NorthWest", -3, 3, 6), sw = Zone("Mid_SouthWest", -3, -3, 6), ne = Zone("Mid_NorthEast", 3, 3, 6), se = Zone("Mid_SouthEast", 3, -3, 6);
            MeshRenderer east = Zone("East_Area", 9, 0, 6), west = Zone("West_Area", -9, 0, 6);
            // Each border takes the two zones it separates: north and south between the middle
            // pairs, east and west between a middle zone and the outer area.
            foreach (var (name, pair) in new[] { ("NorthBorder", new[] { nw, ne }), ("SouthBorder", new[] { sw, se }), ("EastBorder", new[] { ne, east }), ("WestBorder", new[] { nw, west }) })
            {
                var border = Child(zones, name, Vector3.zero, typeof(ZoneBorder));
                Rend<MeshRenderer>(border);
                Set(border.GetComponent<ZoneBorder>(), "zones", pair);
            }
            // Like the zones, the divider is on Ignore Raycast.
            var divider = Child(zones, "MiddleDivider", Vector3.zero, typeof(CapsuleCollider));
            divider.layer = LayerMask.NameToLayer("Ignore Raycast");
            var indicator = Child(zones, "CastIndicator", Vector3.zero, typeof(HoverIndicator));
            Rend<MeshRenderer>(indicator);
            Fields(zoneManager, "castIndicator", indicator.transform, "Middle_Divider", divider.GetComponent<CapsuleCollider>());
            // worldPositionStays is false, so the arrow keeps local position zero and follows the
            // indicator.
            arrow.transform.SetParent(indicator.transform, false);
            Fields(arrow.GetComponent<TargetArrow>(), "target", indicator.GetComponent<HoverIndicator>(), "arrow", Rend<MeshRenderer>(Child(arrow, "Arrow", Vector3.zero)).gameObject, "speed", 4f);

            var canvas = Canvas("MatchCanvas", typeof(MatchUIManager), typeof(EnableOnAwake));
            var ui = canvas.GetComponent<MatchUIManager>();
            var preview = UI(canvas, "OpponentPreview", 0, 650, 800, 300, typeof(OpponentPreview));
            Fields(preview.GetComponent<OpponentPreview>(), "matchTitle", Label(preview, "Title", 0, 100), "opponentName", Label(preview, "Name", 0, 0), "opponentPicture", Img(preview, "Picture", -300, 0));
            // The ready button gets no listener here.
            ui.matchReadyButton = Btn(canvas, "ReadyButton", 0, 200, "Ready", null, null);
            var result = UI(canvas, "Result", 0, 0, 900, 600, typeof(Image));
            Fields(ui, "opponentPreview", preview.GetComponent<OpponentPreview>(), "manaText", Label(canvas, "Mana", 420, -600, "", 200),
                "manaFill", Img(canvas, "ManaFill", 420, -660, 200, 30), "resultPanel", result.transform, "resultText", Label(result, "ResultText", 0, 100),
                "continueButton", Btn(result, "ContinueButton", 0, -150, "Continue", null, null));
            result.SetActive(false);
            // A full-width strip along the bottom with PointerAboveChecker.
            Img(canvas, "HandArea", 0, -810, 1080, 300).gameObject.AddComponent<PointerAboveChecker>();
            // Starts at x -300 with width 800, so it spans x -700 to 100; cards are spaced 200
            // apart.
            var hand = UI(canvas, "Hand", -300, -810, 800, 250, typeof(HandManager));
            Fields(hand.GetComponent<HandManager>(), "cardPrefab", Prefabs.HandCard.GetComponent<HandCard>(), "cardSpacing", 200f, "zoneManager", zoneManager);
            // The hand starts inactive and is listed in the canvas's EnableOnAwake
            // activateObjects.
            hand.SetActive(false);
            Set(canvas.GetComponent<EnableOnAwake>(), "activateObjects", new[] { hand });
            // Both health displays are at x = -420: own at y -600, opponent's at y 820.
            // localSummoner tells them apart.
            foreach (var (name, y, local) in new[] { ("OwnHealth", -600f, true), ("OpponentHealth", 820f, false) })
            {
                var health = UI(canvas, name, -420, y, 200, 100, typeof(SpriteNumbers), typeof(SummonerHealth));
                Label(health, "Label", 0, 60, local ? "You" : "Opponent", 200, 40);
                Fields(health.GetComponent<SpriteNumbers>(), "numberImage", Img(health, "Number", 0, 0, 60, 60), "numberText", Label(health, "Text", 0, -40, "", 100, 40));
                Fields(health.GetComponent<SummonerHealth>(), "spriteNumbers", health.GetComponent<SpriteNumbers>(), "localSummoner", local);
            }
            var back = Btn(canvas, "BackButton", -400, 900, "Back", null, null);
            var backButton = back.gameObject.AddComponent<BackButton>();
            // The button's click goes to the BackButton component added to the same object.
            Wire(back.onClick, backButton, "OnBackButtonClicked");
            Fields(backButton, "backbuttonImage", back.GetComponent<Image>(), "backbutton", back);
            // Top-right label, fed by FPSCounter.
            var fps = Label(canvas, "FPS", 420, 900, "", 200, 60);
            Set(fps.gameObject.AddComponent<FPSCounter>(), "counter", fps);
            // Full-screen camera controls with a centre text; the drag indicator starts hidden.
            var controls = UI(canvas, "CameraControls", 0, 0, 1080, 1920, typeof(CameraController)).GetComponent<CameraController>();
            controls.cameraText = Label(controls, "CameraText", 0, 500);
            controls.dragIndicator = Img(controls, "DragIndicator", 0, 0).gameObject;
            controls.dragIndicator.SetActive(false);

            // The tutorial's speech bubble over the match; a tap on it goes on.
            var tutorial = UI(canvas, "TutorialPanel", 0, 0, 1080, 1920, typeof(Image), typeof(Button), typeof(TutorialPanel));
            var panel = tutorial.GetComponent<TutorialPanel>();
            Wire(tutorial.GetComponent<Button>().onClick, panel, "OnClick");
            // Each arrow is an 80 x 80 image at its listed position, all using the "arrow" sprite.
            var arrows = new[] { ("OwnSummonerArrow", 0f, -300f), ("OpponentSummonerArrow", 0f, 450f), ("OpponentHealthArrow", -420f, 720f), ("SpellbarArrow", 0f, -600f), ("SpellCardArrow", 0f, -650f) }
                .Select(a => Img(tutorial, a.Item1, a.Item2, a.Item3, 80, 80).gameObject).ToArray();
            foreach (var a in arrows) a.GetComponent<Image>().sprite = Art("arrow");
            // Default cast positions are the tutorial spawn points, spawns[2] at (6, 0, 0) and
            // spawns[3] at (-6, 0, 0).
            Fields(panel, "speechBubbleText", Label(tutorial, "SpeechBubble", 0, 400, "", 900, 300), "hand", Pointer(tutorial, "Hand"), "doubleTap", Pointer(tutorial, "DoubleTap"), "defaultCastPosition", spawns[2].transform, "defaultOpponentCastPosition", spawns[3].transform,
                "background", tutorial.GetComponent<Image>(), "arrows", arrows);
            var tutorialManager = Root("TutorialManager", typeof(TutorialManager));
            Set(tutorialManager.GetComponent<TutorialManager>(), "tutorialPanel", panel);

            // "far" is placed at the camera's start, (16, 23, 0), and "near" at (13, 18, 0). The
            // floors are given for fading, and the ready button and opponent preview for
            // disabling.
            Fields(camera.GetComponent<CameraMover>(), "far", Child(perspective, "Far", camera.transform.localPosition).transform, "near", Child(perspective, "Near", new Vector3(13, 18, 0)).transform,
                "speed", 3f, "renderersToFade", floors, "disableOnZoomed", new[] { ui.matchReadyButton.gameObject, preview });
            Set(gm.GetComponent<GameManager>(), "botPlayerPrefab", Prefabs.BotPlayer);
            Set(gm.GetComponent<GameManager>(), "handManager", hand.GetComponent<HandManager>());
            Activate(gm, perspective, ground, arenas[0], arenas[1], zones, arrow, canvas, tutorialManager);
            // The four spawn points are activated in a separate call.
            Activate(spawns);
        }
    }
}
