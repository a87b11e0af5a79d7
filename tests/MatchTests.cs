/*
 * Drives whole matches through UI commands and checks casting, fighting, match endings, the bot,
 * the camera and the match UI widgets. StartMatch gives most tests the same start: a returning
 * player with a fixed deck, seeded randomness, the bot held still, then Play and Ready. Units,
 * DragOnto and the Me and Bot accessors are shared with AbilityTests. Tests that hook static
 * callbacks unhook them in finally blocks. Most end by requiring that the engine recorded no
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using SummonersLeague.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SummonersLeague.Tests
{
    public class MatchTests : SceneTest
    {
        /// <summary>
        /// Hand card objects are named HandCard0, HandCard1 and so on. Callers append the slot
        /// index.
        /// </summary>
        internal const string Hand = "MatchCanvas/Hand/HandCard";
        private const string Speech = "MatchCanvas/TutorialPanel/SpeechBubble";

        /// <summary>
        /// The player's network object is read from ProfileManager on each access, so it refers to
        /// the current match.
        /// </summary>
        internal static PlayerNetwork Me => ProfileManager.Instance.playerNet;
        /// <summary>
        /// Bot is read from MatchSetup on each access. Its PlayerNetwork net id is the bot's team
        /// key.
        /// </summary>
        internal static Bot.Opponent Bot => MatchSetup.Instance.botOpponent;

        /// <summary>A returning player's "Play" (the second point) and ready, its bot held still (as a point's "active" false
        /// holds it) so that only the test's casts act.</summary>
        internal static void StartMatch(System.Action beforeReady = null)
        {
            // The saved deck "1;2;3;103;4;5;" puts 1, 2, 3 and 103 in the starting hand, with 4
            // and 5 queued behind them.
            ReturningPlayer("1;2;3;103;4;5;");
            StartGame();
            // Seeding Unity's random generator before the match makes spawn placement and bot
            // choices repeat from run to run.
            Random.InitState(7);
            // The changed point is written back into the list so the match reads active = false
            // even if MapData is a value type.
            Map.MapData point = Map.mapData[1];
            point.botSettings.active = false;
            Map.mapData[1] = point;
            Run("click " + Panels + "MainScreen/Buttons/PlayButton");
            // The hook runs after the match scene opens and before Ready, letting a test set scene
            // or camera state before the match starts.
            beforeReady?.Invoke();
            Run("click MatchCanvas/ReadyButton");
        }

        /// <summary>
        /// Returns a new list built at the time of the call. Units spawned later are not added to
        /// it, and dead units stay in it.
        /// </summary>
        internal static List<Spell> Units(uint team, int spellID) => UnitManager.GetAllUnits().Where(u => u.clientID == team && u.Data.id == spellID).ToList();

        /// <summary>Drags a hand card onto the unit's middle, as the finger does.</summary>
        internal static void DragOnto(int card, Spell unit)
        {
            // Aims one unit above the unit's position, the same middle point used by the death
            // effect test.
            Vector3 p = Camera.main.WorldToScreenPoint(unit.transform.position + Vector3.up);
            // Invariant culture keeps '.' as the decimal separator in the screen coordinates
            // whatever the machine's locale.
            Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0}{1} {2} {3}", Hand, card, p.x, p.y));
        }

        [Fact]
        public void Match_ReadyStartsItAndADraggedCardCastsWithinItsZonesOnlyWithEnoughMana()
        {
            StartMatch();
            Assert.True(GameManager.Instance.matchStarted);
            Assert.Equal(2, UnitManager.GetAllSummoners().Count);
            Assert.Equal(new[] { 1, 2, 3, 103 }, Me.deck.Hand); // the saved deck's head
            var spawned = new List<Vector3>();
            // Records only the player's spawns, by position.
            UnitManager.NewUnit record = unit => { if (unit.clientID == Me.netId.Value) spawned.Add(unit.transform.position); };
            UnitManager.NewUnitCallback += record;
            // The callback is static, so finally removes it even when an assertion throws, and
            // later tests do not record into this list.
            try
            {
                float mana = Me.manabar.CurMana;
                Run("drag " + Hand + "2 540 1500"); // the Brute costs 4
                Assert.Empty(spawned);
                // A cast that fails leaves the card in its slot, and mana keeps regenerating
                // instead of being spent.
                Assert.Equal(3, Me.deck.Hand[2]);
                Assert.True(Me.manabar.CurMana > mana);
                // Heal's targets are units, so a drop on empty ground does nothing.
                Run("drag " + Hand + "3 540 1500"); // the Heal onto bare ground
                Assert.Empty(spawned);
                Assert.Equal(103, Me.deck.Hand[3]);
                Assert.True(Me.manabar.CurMana > mana);

                mana = Me.manabar.CurMana;
                float time = Time.time;
                Run("drag " + Hand + "0 540 1500"); // the Grunt (2) onto the opponent's half
                Assert.Equal(2, spawned.Count); // a group of two
                Bounds zones = Object.FindObjectOfType<ZoneManager>().GetBounds(ProfileManager.Instance.xmlParser.Spells[1].CastZones);
                Assert.All(spawned, p => Assert.True(zones.Contains(p), p + " outside " + zones));
                // Expected mana is the earlier mana, plus income since then, minus the Grunt's
                // cost of 2. For example, 3 mana with 0.5 s passing at Rate r must leave 3 + 0.5r
                // − 2, within 0.01.
                Assert.Equal(mana + (Time.time - time) * Mana.Rate - 2, Me.manabar.CurMana, 0.01f);
                // Slot 0 refills with 4, the next card in the deck, and the other slots keep their
                // cards.
                Assert.Equal(new[] { 4, 2, 3, 103 }, Me.deck.Hand);
            }
            finally { UnitManager.NewUnitCallback -= record; }
            Run("wait 1");
            Assert.InRange(int.Parse(Text("MatchCanvas/FPS").Substring("FPS: ".Length)), 59, 61); // 60 frames a second
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Fight_ARangedMinionWalksShootsIsHealedAndDies()
        {
            StartMatch();
            Spell enemy = UnitManager.GetSummoner(Bot.PlayerNetwork.netId.Value);
            // Drops the Rock Thrower on the player's half. Unlike a fixed cast, it has to walk to
            // its target.
            Run("drag " + Hand + "1 540 700"); // the Rock Thrower
            Spell thrower = Assert.Single(Units(Me.netId.Value, 2));
            float start = thrower.transform.position.x;

            // Waits up to 20 seconds for both sides to have traded damage.
            Assert.True(WaitFor(() => thrower.Health.CurHealth < thrower.Health.MaxHealth && enemy.Health.CurHealth < enemy.Health.MaxHealth, 20));
            // The Thrower has walked more than 5 units toward the bot's side at negative x.
            Assert.True(thrower.transform.position.x < start - 5);
            Assert.Same(enemy, thrower.Target);

            // Card slot 3 holds Heal (103), dropped onto the Thrower's middle.
            DragOnto(3, thrower); // Heal
            Assert.True(WaitFor(() => thrower.Health.CurHealth == thrower.Health.MaxHealth, 3));

            Assert.True(WaitFor(() => thrower.Health.IsDead(), 30));
            // A dead unit is removed from the unit list.
            Assert.DoesNotContain(thrower, UnitManager.GetAllUnits());
            // The Thrower dies before it can kill the bot's summoner.
            Assert.False(enemy.Health.IsDead());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MatchEnd_WinningTheTutorialSavesRewardsOpensTheRewardBoxAndUnlocksTheNextPoint()
        {
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            StartGame();
            Random.InitState(7);
            // Goes from the main screen to the map, picks point 0 (the tutorial), starts it,
            // readies, and waits 3 seconds for the first speech.
            Run("drag " + Panels + "MainScreen 1000 960", "click " + Points + "0", "click " + Panels + "Map/StartButton", "click MatchCanvas/ReadyButton", "wait 3");
            Assert.StartsWith("Welcome", Text(Speech));
            float mana = Me.manabar.CurMana;
            Run("drag " + Hand + "0 540 700"); // the hand is off until the tutorial's cast step
            Assert.Empty(Units(Me.netId.Value, 1));
            Assert.Equal(mana, Me.manabar.CurMana);
            // Each tap on the panel moves the speech on. At most 8 taps, 2 seconds apart, are
            // allowed to reach the cast step.
            for (int i = 0; i < 8 && !Text(Speech).StartsWith("Drag the Grunt card"); i++) Run("click MatchCanvas/TutorialPanel", "wait 2");
            Assert.StartsWith("Drag the Grunt card", Text(Speech));
            // Once its pointing hand shows, the tutorial waits for the drag.
            Assert.True(WaitFor(() => Shown("MatchCanvas/TutorialPanel/Hand"), 10));
            Run("drag " + Hand + "0 540 700");
            // Once the Grunt is cast, the tutorial moves to the Rock Thrower step and shows the
            // hand again.
            Assert.True(WaitFor(() => Text(Speech).StartsWith("Rock Throwers") && Shown("MatchCanvas/TutorialPanel/Hand"), 30));
            Run("drag " + Hand + "1 540 700");

            Assert.True(WaitFor(() => Shown("MatchCanvas/Result"), 30));
            Assert.Equal("Victory", Text("MatchCanvas/Result/ResultText"));
            Run("click MatchCanvas/Result/ContinueButton");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            // Winning stores the unlocked spells as comma-separated text and raises
            // LastMapUnlocked to 1.
            Assert.Equal("4, 5", PlayerPrefs.GetString("UnlockedSpells"));
            Assert.Equal(1, PlayerPrefs.GetInt("LastMapUnlocked"));
            Assert.True(Shown("MenuCanvas/Overlay/RewardBox(Clone)"));

            // Two Next taps close the reward box, and the drag returns to the map.
            Run("click MenuCanvas/Overlay/RewardBox(Clone)/NextButton", "click MenuCanvas/Overlay/RewardBox(Clone)/NextButton", "drag " + Panels + "MainScreen 1000 960");
            Assert.False(Shown("MenuCanvas/Overlay"));
            // Point 1 becomes the current point after the win.
            Assert.Equal(MapPoint.State.Current, GameObject.Find(Points + "1").GetComponent<MapPoint>().CurrentState);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MatchEnd_TheCameraZoomsInForTheMatchAndOutWhenTimeUpEndsItInADraw()
        {
            StartMatch();
            Transform camera = Camera.main.transform;
            Vector3 near = GameObject.Find("Client Perspective/Near").transform.position;
            Vector3 far = GameObject.Find("Client Perspective/Far").transform.position;
            // The camera has zoomed in once it sits within 0.01 of the Near marker, and by then
            // Ready is hidden.
            Assert.True(WaitFor(() => Vector3.Distance(camera.position, near) < 0.01f && !Shown("MatchCanvas/ReadyButton"), 10));

            // With the bot held still and nothing cast, neither summoner falls. The poll lasts the
            // game time times 60, plus one second.
            Assert.True(WaitFor(() => Shown("MatchCanvas/Result"), ProfileManager.GAME_TIME * 60 + 1));
            Assert.Equal("Draw", Text("MatchCanvas/Result/ResultText"));
            Assert.True(WaitFor(() => Vector3.Distance(camera.position, far) < 0.01f, 10));
            Run("click MatchCanvas/Result/ContinueButton");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            // A draw leaves LastMapUnlocked at its returning-player value of 1 and shows no reward
            // overlay.
            Assert.Equal(1, PlayerPrefs.GetInt("LastMapUnlocked"));
            Assert.False(Shown("MenuCanvas/Overlay"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MatchEnd_TheBackButtonForfeitsTheMatch()
        {
            StartMatch();
            // won stays null unless the result callback fires, and Assert.False fails on null, so
            // the forfeit must report a loss.
            bool? won = null;
            GameManager.Instance.MatchResultCallback += result => won = result;

            Run("click MatchCanvas/BackButton");

            Assert.False(won);
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Equal(1, PlayerPrefs.GetInt("LastMapUnlocked"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Bot_CastsMinionsOnItsSideOnceTheMatchStarts()
        {
            // This test skips StartMatch so that the bot stays active.
            ReturningPlayer("1;2;3;103;4;5;");
            StartGame();
            Random.InitState(7);
            var spawned = new List<(Vector3 at, SpellData data)>();
            // Only the bot's minions are recorded, with their data for the mana check.
            UnitManager.NewUnit record = unit => { if (unit.clientID == Bot.PlayerNetwork.netId.Value && unit.Data.isMinion) spawned.Add((unit.transform.position, unit.Data)); };
            UnitManager.NewUnitCallback += record;
            float start;
            try
            {
                // Two seconds in the match scene before Ready must not bring any bot spawns.
                Run("click " + Panels + "MainScreen/Buttons/PlayButton", "wait 2");
                Assert.Empty(spawned);
                start = Time.time;
                Run("click MatchCanvas/ReadyButton");
                Assert.True(WaitFor(() => spawned.Count > 0, 5));
                Run("wait 8");
            }
            finally { UnitManager.NewUnitCallback -= record; }
            // Every bot spawn lands on its own half, at negative x.
            Assert.All(spawned, s => Assert.True(s.at.x < 0, s.at + " on the player's half"));
            Mana mana = Bot.GetComponent<Mana>(); // the bot pays from what it has: start mana and what came in since
            // Each unit adds cost / group, so a cast adds its full cost once. A two-Grunt group at
            // cost 2 adds 2/2 twice, which is 2. The total must be at least 1 and no more than the
            // start mana plus the scaled income since Ready.
            Assert.InRange(spawned.Sum(s => s.data.cost / (float)s.data.group), 1, mana.StartMana + (Time.time - start) * Mana.Rate * mana.ManaRate);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Unroot_TheBotsRootedTimberhulkChangesTheBotsManaRateNotThePlayers()
        {
            StartMatch();
            Mana botMana = Bot.GetComponent<Mana>();
            float rate = botMana.ManaRate;
            botMana.CurMana = Mana.Max; // the Timberhulk costs 5

            // The Timberhulk is cast at x -6 on the bot's half.
            Assert.True(Bot.CastSpell(7, new Vector3(-6, 0, 0)));
            Run("wait 1");

            Assert.Single(Units(Bot.PlayerNetwork.netId.Value, 7));
            // The bot's ManaRate rises by a factor of 1.2, within 0.001.
            Assert.Equal(rate * 1.2f, botMana.ManaRate, 0.001f);
            // The player's ManaRate stays at 1.
            Assert.Equal(1f, Me.manabar.ManaRate);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TutorialBot_PicksTheLastCardOfItsHand()
        {
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            StartGame();
            Random.InitState(7);
            Map.MapData point = Map.mapData[0];
            point.botSettings.Deck = new List<int> { 999, 2 }; // only the last card is a spell
            Map.mapData[0] = point;
            Run("click " + Panels + "MainScreen/Buttons/PlayButton", "click MatchCanvas/ReadyButton");

            Bot.enabled = true; // as the tutorial's last step does
            // Card 999 is not a spell, so a single Rock Thrower shows that the bot played the last
            // card.
            Assert.True(WaitFor(() => Units(Bot.PlayerNetwork.netId.Value, 2).Count == 1, 5));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TargetArrow_FollowsFromTheSummonerToTheCastIndicatorWhileACardIsDragged()
        {
            StartMatch();
            GameObject card = GameObject.Find(Hand + "0");
            // The event position and Input.mousePosition are set together, so code reading either
            // one sees the drag point.
            var e = new UnityEngine.EventSystems.PointerEventData(null) { position = Input.mousePosition = new Vector2(540, 700) };
            UnityEngine.EventSystems.ExecuteEvents.Execute(card, e, UnityEngine.EventSystems.ExecuteEvents.beginDragHandler);
            // The drag is begun and moved but not ended, which keeps the indicator and arrow up.
            UnityEngine.EventSystems.ExecuteEvents.Execute(card, e, UnityEngine.EventSystems.ExecuteEvents.dragHandler);
            // The arrow's position is read after 5 host steps and compared after 5 more.
            Host.Commands.Step(5);
            TargetArrow arrow = Object.FindObjectOfType<TargetArrow>();
            Vector3 first = arrow.transform.position;
            Host.Commands.Step(5);

            float summonerX = UnitManager.GetSummoner(Me.netId.Value).transform.position.x, indicatorX = arrow.transform.parent.position.x;
            Assert.NotEqual(first, arrow.transform.position);
            // The arrow must lie between the cast indicator and the player's summoner along x.
            Assert.InRange(arrow.transform.position.x, indicatorX, summonerX);
            Assert.True(Shown("ZoneManager/CastIndicator/TargetArrow/Arrow"));
            UnityEngine.EventSystems.ExecuteEvents.Execute(card, e, UnityEngine.EventSystems.ExecuteEvents.endDragHandler);
            // Ending the drag deactivates the arrow.
            Assert.False(arrow.gameObject.activeInHierarchy);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TargetArrow_AlreadyShownWhenTheMatchStartsFollows()
        {
            // The cast indicator is forced on before Ready, so the arrow is already active when
            // the match starts.
            StartMatch(() => GameObject.Find("ZoneManager").transform.Find("CastIndicator").gameObject.SetActive(true));
            Transform arrow = GameObject.Find("ZoneManager/CastIndicator/TargetArrow").transform;
            Vector3 first = arrow.position;
            Host.Commands.Step(5);
            Assert.NotEqual(first, arrow.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CameraMover_AnOrthographicCameraFadesTheFloorOutAndHidesTheListedMovingNear()
        {
            StartMatch(() =>
            {
                // Camera sizes are set before Ready so the match's zoom uses them.
                Camera.main.orthographic = true;
                Camera.main.GetComponent<CameraMover>().nearSize = 4;
                Camera.main.GetComponent<CameraMover>().farSize = 8;
            });
            Material floor = GameObject.Find("ClassicArena/Floor").GetComponent<MeshRenderer>().sharedMaterial;
            // The zoom in ends at nearSize 4.
            Assert.True(WaitFor(() => Camera.main.orthographicSize == 4, 5));
            Run("wait 0.1");
            // The floor's tint alpha reaches 0 near in.
            Assert.Equal(0f, floor.GetColor("_TintColor").a);
            // The Ready button is among the objects hidden near in.
            Assert.False(Shown("MatchCanvas/ReadyButton"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DestroyGameObject_DestroysOnlyTheSendersOwnUnits()
        {
            StartMatch();
            Spell enemy = UnitManager.GetSummoner(Bot.PlayerNetwork.netId.Value), own = UnitManager.GetSummoner(Me.netId.Value);
            // The enemy summoner is a unit the player does not own, so it must survive the call.
            Me.DestroyGameObject(enemy.gameObject);
            Me.DestroyGameObject(own.gameObject);
            Run("wait 0.1");
            // Unity's == reports a destroyed object as null, so this tells survivors from
            // destroyed objects.
            Assert.False(enemy == null);
            Assert.True(own == null);
        }

        [Fact]
        public void CastIndicator_ShownWithNoZoneActiveKeepsRunning()
        {
            StartMatch();
            ZoneManager zones = Object.FindObjectOfType<ZoneManager>();
            // An empty zone set activates no zone before the indicator is shown.
            zones.ShowZones(new FlagEnumContainer<ZoneManager.Zone>(), false);
            Input.mousePosition = new Vector2(540, 700);

            zones.ShowCastIndicator();
            // The indicator must keep running for 5 steps with no zone to place it in.
            Host.Commands.Step(5);

            Assert.True(Shown("ZoneManager/CastIndicator"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CameraControls_AVerticalDragTurnsTheCameraAndShowsItsAngle()
        {
            StartMatch();
            Transform near = GameObject.Find("Client Perspective/Near").transform;
            // The drag is only tested once the camera has settled at the Near marker.
            Assert.True(WaitFor(() => Vector3.Distance(Camera.main.transform.position, near.position) < 0.01f, 10));
            Vector3 enemy = UnitManager.GetSummoner(Bot.PlayerNetwork.netId.Value).transform.position, before = Camera.main.WorldToScreenPoint(enemy);

            Run("drag MatchCanvas/CameraControls 540 1300");

            // Turning the camera lifts the enemy summoner's screen point by more than 100 pixels.
            Assert.True(Camera.main.WorldToScreenPoint(enemy).y > before.y + 100);
            Assert.Contains("Angle: ", Text("MatchCanvas/CameraControls/CameraText"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Resolution_AMatchStartedAfterPickingASmallerScreenFitsItAndItsCardsCast()
        {
            ReturningPlayer("1;2;3;103;4;5;");
            StartGame();
            const string Settings = "MenuCanvas/Overlay/Settings(Clone)/";
            // Picks option 2 of the settings' Resolution control, closes settings and starts a
            // match.
            Run("click " + Panels + "MainScreen/Buttons/SettingsButton", "select " + Settings + "Resolution 2", "click " + Settings + "CloseButton",
                "click " + Panels + "MainScreen/Buttons/PlayButton", "click MatchCanvas/ReadyButton");

            // Takes each MatchCanvas line of the show output, with its screen position in
            // parentheses.
            var shown = System.Text.RegularExpressions.Regex.Matches(Run("show"), @"^[* ] MatchCanvas\S* \((-?\d+),(-?\d+)\)", System.Text.RegularExpressions.RegexOptions.Multiline);
            Assert.NotEmpty(shown);
            // Every match UI element must lie within 0..396 by 0..704.
            Assert.All(shown, m => Assert.True(int.Parse(m.Groups[1].Value) is >= 0 and <= 396 && int.Parse(m.Groups[2].Value) is >= 0 and <= 704, m.Value));
            // x 198 is half of the 396 width.
            Run("drag " + Hand + "0 198 250"); // the Grunt onto the player's half
            Assert.Equal(2, Units(Me.netId.Value, 1).Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HealthBar_ADamagedUnitsBarTurnsToTheCameraWithoutTilting()
        {
            StartMatch();
            Run("drag " + Hand + "0 540 700"); // the Grunt
            Spell grunt = Units(Me.netId.Value, 1)[0];

            // A hit of 1 that ignores evasion always lands, which brings up the bar.
            grunt.Health.DoDamage(RulesTests.Hit(1, Health.Damage.Modifier.IgnoreEvasion));
            Run("wait 0.1");

            Transform bar = grunt.HealthBar.transform;
            Vector3 toCamera = Camera.main.transform.position - bar.position;
            // Dropping y keeps only the horizontal direction to the camera.
            toCamera.y = 0;
            Assert.True(bar.gameObject.activeInHierarchy);
            Assert.Equal(0f, bar.forward.y, 3);
            // A dot product above 0.999 allows about 2.6 degrees between the bar's facing and the
            // camera.
            Assert.True(Vector3.Dot(bar.forward, toCamera.normalized) > 0.999f, bar.forward + " vs " + toCamera);
        }

        [Fact]
        public void HealthBar_DamageJustAfterItFilledUpAgainKeepsItShown()
        {
            StartMatch();
            Run("drag " + Hand + "0 540 700"); // the Grunt
            Spell grunt = Units(Me.netId.Value, 1)[0];
            grunt.Health.DoDamage(RulesTests.Hit(1, Health.Damage.Modifier.IgnoreEvasion));
            Run("wait 1");

            // A hit of -1 brings the Grunt back to full health.
            grunt.Health.DoDamage(RulesTests.Hit(-1, Health.Damage.Modifier.IgnoreEvasion));
            Host.Commands.Step(15); // the box has filled; the bar hides in 0.4 s
            // This damage lands before the bar's delayed hide.
            grunt.Health.DoDamage(RulesTests.Hit(1, Health.Damage.Modifier.IgnoreEvasion));
            Run("wait 1");

            // The later damage must cancel the pending hide.
            Assert.True(grunt.HealthBar.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DeathEffect_SpawnsAtTheKilledUnitsMiddle()
        {
            StartMatch();
            Run("drag " + Hand + "0 540 700"); // the Grunt
            Spell grunt = Units(Me.netId.Value, 1)[0];

            grunt.Health.Kill();

            Assert.True(WaitFor(() => Shown("DeathEffect"), 3));
            Vector3 middle = grunt.transform.position + Vector3.up; // its DeathEffectSpawn
            Assert.True(Vector3.Distance(middle, GameObject.Find("DeathEffect").transform.position) < 0.01f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RangedAttack_WithoutProjectileStillDamages()
        {
            StartMatch();
            var spells = ProfileManager.Instance.xmlParser.Spells;
            SpellData thrower = spells[2];
            // The change is written back into the spell table before the Thrower is cast.
            thrower.projectile = Projectiles.Type.None;
            spells[2] = thrower;
            Spell enemy = UnitManager.GetSummoner(Bot.PlayerNetwork.netId.Value);

            Run("drag " + Hand + "1 540 700"); // the Rock Thrower

            // Damage must still reach the summoner with no projectile to carry it.
            Assert.True(WaitFor(() => enemy.Health.CurHealth < enemy.Health.MaxHealth, 20));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MeleeAttack_TheClipOfItsTriggerDecidesWhetherDamageWaitsForAnEvent()
        {
            StartMatch();
            // Reads CreatureFactory's private prefabs list by reflection to reach the Grunt's
            // animator controller.
            var prefabs = (List<GameObject>)typeof(CreatureFactory).GetField("prefabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Me.creatureFactory);
            RuntimeAnimatorController grunt = prefabs.Find(p => p.name == "Grunt").GetComponent<Animator>().runtimeAnimatorController;
            // The "Attack" clip carries the event; the "MeleeAttack" clip, which the trigger plays, has none.
            grunt.animationClips = grunt.animationClips.Append(new AnimationClip { name = "MeleeAttack", length = 0.6f }).ToArray();
            Spell enemy = UnitManager.GetSummoner(Bot.PlayerNetwork.netId.Value);

            Assert.True(Me.CastMinion(1, new Vector3(-8, 0, 0)));
            // The cast at x -8 is 2 from the bot's summoner, so a hit should land within 5 seconds
            // even though the played clip has no event.
            Assert.True(WaitFor(() => enemy.Health.CurHealth < enemy.Health.MaxHealth, 5));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void NavMeshMovement_ASpeedChangeWithoutATargetReachesTheAgent()
        {
            StartMatch();
            Assert.True(Me.CastMinion(1, new Vector3(6, 0, 0)));
            Run("wait 0.1");
            Spell grunt = Units(Me.netId.Value, 1)[0];

            // With no target the Grunt has no path, so the speed must still be pushed to the agent
            // directly.
            grunt.Target = null;
            grunt.sdHandler.AddModifier(new SpellData { MovespdScale = 1.5f });
            // The expected speed is movespd × 1.5 × gameSpeed. For example, movespd 2 at gameSpeed
            // 1 gives 3.
            Assert.Equal(grunt.Data.movespd * 1.5f * GameManager.gameSpeed, grunt.NavMeshAgent.speed, 0.001f);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
