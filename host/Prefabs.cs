// The prefab assets the game instantiates: the player and bot player objects, a unit per summoner and minion of the
// spell data, the lane support, projectiles, effects, the hand and menu cards and the overlays. Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using SummonersLeague;
using SummonersLeague.Bot;
using SummonersLeague.Creatures;
using SummonersLeague.Menu;
using SummonersLeague.Menu.Onboarding;
using SummonersLeague.UnitEffects;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Host.Build;
using Grid = SummonersLeague.Menu.Grid;

namespace Host
{
    public static class Prefabs
    {
        public static GameObject Player, BotPlayer, HandCard, MenuSpellCard, SpellHex, InfoPanel, Settings, RewardBox, Victory, SelectionPanel, StringInput;

        public static void Create(XMLParser xml)
        {
            var units = xml.Spells.Values.Where(s => s.isMinion).Select(Unit).ToList();
            units.Add(Model(Prefab("Pool of Drool", typeof(PoolofDrool)), Vector3.one));
            var projectiles = Enum.GetNames(typeof(Projectiles.Type)).Skip(1).Select(n => Model(Prefab(n), Vector3.one * 0.3f)).ToArray();
            var effects = Enum.GetNames(typeof(Effects.Type)).Select(n => Model(Prefab(n, typeof(FaceCamera)), Vector3.one)).ToArray();
            Player = PlayerObject("Player", units, projectiles, effects);
            BotPlayer = PlayerObject("BotPlayer", units, projectiles, effects);
            BotPlayer.AddComponent<Opponent>();

            HandCard = Prefab("HandCard", typeof(RectTransform), typeof(Image), typeof(HandCard), typeof(BlinkerCard));
            ((RectTransform)HandCard.transform).sizeDelta = new Vector2(180, 250);
            Fields(HandCard.GetComponent<HandCard>(), "nameText", Label(HandCard, "Name", 0, 40, "", 180, 60), "costText", Label(HandCard, "Cost", 0, -80, "", 60, 60));

            MenuSpellCard = Prefab("MenuSpellCard", typeof(RectTransform), typeof(Button), typeof(MenuSpellCard));
            var card = MenuSpellCard.GetComponent<MenuSpellCard>();
            Wire(MenuSpellCard.GetComponent<Button>().onClick, card, "Pressed");
            card.spellCardImage = Img(MenuSpellCard, "Image", 0, 0, 150, 200);
            var glow = Img(MenuSpellCard, "Backglow", 0, 0, 170, 220);
            glow.sprite = Art("in deck");
            Fields(card, "backglow", glow, "border", Img(MenuSpellCard, "Border", 0, 0, 160, 210), "placeholder", Blank,
                "infoButton_Below", Btn(MenuSpellCard, "InfoBelow", 0, -130, "Info", card, "OnInfoPressed"), "infoButton_Above", Btn(MenuSpellCard, "InfoAbove", 0, 130, "Info", card, "OnInfoPressed"));

            SpellHex = Prefab("SpellHex", typeof(RectTransform), typeof(Image), typeof(Button), typeof(SpellHex));
            var hex = SpellHex.GetComponent<SpellHex>();
            hex.SpellImage = SpellHex.GetComponent<Image>();
            hex.SpellButton = SpellHex.GetComponent<Button>();
            Wire(hex.SpellButton.onClick, hex, "ButtonPressed");

            InfoPanel = Prefab("SpellCardInfo", typeof(RectTransform), typeof(SpellCardInfoPanel));
            var info = InfoPanel.GetComponent<SpellCardInfoPanel>();
            Image health = Img(InfoPanel, "HealthIcon", -300, 200), attack = Img(InfoPanel, "AttackIcon", 300, 200);
            Fields(info, "spellCard", Img(InfoPanel, "Card", 0, 450, 300, 400), "nameText", Label(InfoPanel, "Name", 0, 200), "infoTexts", new[] { Label(InfoPanel, "Info", 0, 0, "", 600, 300) },
                "infoText", Label(InfoPanel, "Description", 0, -300, "", 800, 200), "healthIcon", health, "healthNumber", Img(health, "Number", 0, 0, 50, 50),
                "healthNumberText", Label(health, "Text", 0, -60, "", 100, 50), "attackIcon", attack, "attackNumber", Img(attack, "Number", 0, 0, 50, 50),
                "attackNumberText", Label(attack, "Text", 0, -60, "", 100, 50));
            Btn(InfoPanel, "CloseButton", 0, -600, "Close", info, "Hide");

            Settings = Prefab("Settings", typeof(RectTransform), typeof(SettingsOverlay));
            var settings = Settings.GetComponent<SettingsOverlay>();
            settings.dropDown = UI(Settings, "Resolution", 0, 100, 400, 100, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
            settings.dropDown.captionText = Label(settings.dropDown, "Caption", 0, 0, "", 400, 100);
            settings.dropDown.AddOptions(new List<string> { "565x1008", "450x800", "396x704" });
            Wire(settings.dropDown.onValueChanged, settings, "OnResolutionSet");
            Btn(Settings, "CloseButton", 0, -200, "Close", settings, "CloseSettingsOverlay");

            RewardBox = Prefab("RewardBox", typeof(RectTransform), typeof(RewardBox));
            var box = RewardBox.GetComponent<RewardBox>();
            Label(RewardBox, "Title", 0, 600, "You won a new card!");
            var reward = Img(RewardBox, "Card", 0, 200, 300, 400);
            var grow = reward.gameObject.AddComponent<Animator>();
            grow.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Clip("GrowCard", 0.5f) } };
            Fields(box, "opponentImage", Img(RewardBox, "Opponent", 0, 600, 200, 200), "rewardImage", reward, "infoPanelPrefab", info, "cardAnimator", grow);
            Btn(RewardBox, "InfoButton", -200, -200, "Info", box, "ShowInfo");
            Btn(RewardBox, "NextButton", 200, -200, "Next", box, "ShowNextReward");

            // The victory screen's close button closes the overlay through the info panel's Hide.
            Victory = Prefab("VictoryScreen", typeof(RectTransform), typeof(SpellCardInfoPanel));
            Label(Victory, "Text", 0, 200, "Victory! Every opponent is beaten.");
            Btn(Victory, "CloseButton", 0, -200, "Close", Victory.GetComponent<SpellCardInfoPanel>(), "Hide");

            var selection = Prefab("Selection", typeof(RectTransform), typeof(Image), typeof(Button), typeof(Selection));
            Label(selection, "Label", 0, 0, "", 250, 100);
            Set(selection.GetComponent<Selection>(), "button", selection.GetComponent<Button>());
            Wire(selection.GetComponent<Button>().onClick, selection.GetComponent<Selection>(), "OnButtonPressed");
            SelectionPanel = Prefab("SelectionComponent", typeof(RectTransform), typeof(SelectionComponent));
            Fields(SelectionPanel.GetComponent<SelectionComponent>(), "selectionGrid", UI(SelectionPanel, "Grid", 0, 0, 900, 300, typeof(Grid)).GetComponent<Grid>(),
                "selectionPrefab", selection.GetComponent<Selection>());

            StringInput = Prefab("StringInputComponent", typeof(RectTransform), typeof(StringInputComponent));
            var input = StringInput.GetComponent<StringInputComponent>();
            var field = UI(StringInput, "InputField", 0, 0, 600, 100, typeof(Image), typeof(InputField)).GetComponent<InputField>();
            field.textComponent = Label(field, "Text", 0, 0, "", 600, 100);
            Wire(field.onValueChanged, input, "OnTextUpdated");
            Fields(input, "placeholder", Label(StringInput, "Placeholder", 0, 100), "inputField", field);
        }

        static GameObject PlayerObject(string name, List<GameObject> units, GameObject[] projectiles, GameObject[] effects)
        {
            var go = Prefab(name, typeof(NetworkIdentity), typeof(PlayerNetwork), typeof(CreatureFactory), typeof(ProjectileFactory), typeof(EffectFactory), typeof(Mana), typeof(Deck));
            go.tag = "Player";
            go.GetComponent<NetworkIdentity>().localPlayerAuthority = true;
            Set(go.GetComponent<CreatureFactory>(), "prefabs", units.ToArray());
            Set(go.GetComponent<ProjectileFactory>(), "projectilePrefabs", projectiles);
            Set(go.GetComponent<EffectFactory>(), "effectPrefabs", effects);
            return go;
        }

        static GameObject Model(GameObject go, Vector3 scale)
        {
            Rend<MeshRenderer>(Child(go, "Model", Vector3.zero)).transform.localScale = scale;
            return go;
        }

        /// <summary>A unit named as its spell: collider, navigation, animator with its clips, the tagged spawn points,
        /// the health bar and the game's unit components; the summoner also gets its designer with hat and cape.</summary>
        static GameObject Unit(SpellData data)
        {
            bool summoner = data.id == 0;
            var go = Prefab(data.name, typeof(CapsuleCollider), typeof(NavMeshAgent), typeof(NavMeshObstacle), typeof(Animator), typeof(NetworkIdentity),
                typeof(Spell), typeof(Health), typeof(SpellEffects), typeof(Unit), typeof(AnimationEventHandler), typeof(NetworkAnimator),
                typeof(Object_SyncPosition), typeof(Object_SyncRotation));
            go.tag = summoner ? "Summoner" : "Minion";
            var collider = go.GetComponent<CapsuleCollider>();
            collider.radius = summoner ? 1f : 0.5f;
            collider.center = Vector3.up;
            go.GetComponent<NavMeshObstacle>().enabled = false;
            // Melee attacks take their damage from the event's "Melee", ranged ones (and the summoner's supports) from "Attack".
            string attack = data.projectile == Projectiles.Type.None ? "Melee" : "Attack";
            var clips = new List<AnimationClip> { Clip("Attack", 0.6f, (0.3f, "OnAttackEvent", attack)), Clip("Death", 1f, (0.9f, "OnDeathEvent", null)) };
            if (summoner) clips.Add(Clip("CastSupport", 0.5f, (0.1f, "OnEffectEvent", "SpellCastEffect"), (0.3f, "OnAttackEvent", "Support")));
            var animator = go.GetComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = data.name, animationClips = clips.ToArray() };
            go.GetComponent<NetworkAnimator>().animator = animator;

            var model = Child(go, "Model", Vector3.up, typeof(Blinker));
            var body = Rend<MeshRenderer>(model);
            Child(go, "DeathEffectSpawn", Vector3.up).tag = "DeathEffectSpawn";
            Child(go, "HeadEffectSpawn", Vector3.up * 2).tag = "HeadEffectSpawn";
            Child(go, "ProjectileSpawn", new Vector3(0, 1.5f, 0.5f)).tag = "ProjectileSpawn";
            Rend<MeshRenderer>(Child(go, "Shadow", Vector3.zero, typeof(DisableOnSpellDeath)));
            HealthBar(go);
            if (summoner)
            {
                var hat = Child(model, "Hat", Vector3.up);
                var cape = Child(model, "Cape", Vector3.back * 0.5f);
                Fields(go.AddComponent<SummonerDesigner>(), "renderers", new Renderer[] { body, Rend<MeshRenderer>(hat), Rend<MeshRenderer>(cape) },
                    "hatObjects", new[] { hat }, "capeObjects", new[] { cape });
            }
            return go;
        }

        static void HealthBar(GameObject unit)
        {
            var bar = Child(unit, "HealthBar", Vector3.up * 2.5f, typeof(DividedHealthBar));
            var box = Prefab("HealthBox", typeof(HealthBox));
            Fields(box.GetComponent<HealthBox>(), "healthBoxSprite", Rend<SpriteRenderer>(box), "armorTint", new[] { Color.grey });
            var divider = Prefab("Divider");
            Rend<SpriteRenderer>(divider);
            GameObject Mark(string name, float x, float y) => Child(bar, name, new Vector3(x, y));
            GameObject left = Mark("LeftEnd", -0.6f, 0), right = Mark("RightEnd", 0.6f, 0);
            Fields(bar.GetComponent<DividedHealthBar>(), "frame", Rend<SpriteRenderer>(Mark("Frame", 0, 0)), "healthBarParent", Mark("Boxes", 0, 0).transform,
                "dividerParent", Mark("Dividers", 0, 0).transform, "healthDivisionPrefab", box.GetComponent<HealthBox>(), "dividerPrefab", divider,
                "lowerLeftLimit", Mark("LowerLeft", -0.5f, -0.1f).transform, "upperRightLimit", Mark("UpperRight", 0.5f, 0.1f).transform,
                "leftHealthLimit", Mark("LeftLimit", -0.5f, 0).transform, "rightHealthLimit", Mark("RightLimit", 0.5f, 0).transform,
                "leftEnd", left.transform, "rightEnd", right.transform, "healthLeftEnd", Rend<SpriteRenderer>(left), "healthRightEnd", Rend<SpriteRenderer>(right));
        }
    }
}
