/*
 * Checks the rules of play one component at a time on bare GameObjects: set arithmetic on flag
 * containers, damage and healing across health boxes, timers and coroutines, mana, deck order and
 * unlocks, action-group ranking, zone bounds and several menu widgets. Each test wires its
 * component itself, filling private fields through SetField and moving time forward with
 * Engine.Step. LoadGameData or StartGame is called only where a test needs parsed game data or a
 * running game. The health tests share NewHealth and Hit to build units and damage, and a
 * RankProbe action records the order in which an ActionGroup runs its children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SummonersLeague.Action;
using UnityEngine;
using Xunit;
using Modifier = SummonersLeague.Health.Damage.Modifier;

namespace SummonersLeague.Tests
{
    public class RulesTests : EngineTest
    {
        /// <summary>
        /// An empty component that gives CoroutineWrapper something to run coroutines on.
        /// </summary>
        private class Owner : MonoBehaviour { }

        /// <summary>
        /// Records its rank when the group runs it; answers true (ends the group's turn) if told so.
        /// </summary>
        private class RankProbe : SummonersLeague.Action.Action
        {
            private readonly List<int> log;
            private readonly int rank;
            private readonly bool ends;

            /// <summary>
            /// The base needs a type and data, and neither matters to the probe.
            /// </summary>
            public RankProbe(List<int> log, int rank, bool ends = false) : base(Type.Stationary, new Data())
            {
                this.log = log; this.rank = rank; this.ends = ends;
            }

            public override bool Act() { log.Add(rank); return ends; }
        }

        /// <summary>
        /// OnStartClient runs before MaxHealth is set, and setting MaxHealth fills that many boxes
        /// at level 1.
        /// </summary>
        private static Health NewHealth(int boxes)
        {
            Health health = new GameObject("unit").AddComponent<Health>();
            health.OnStartClient(); // as spawning on the host does
            health.MaxHealth = boxes;
            return health;
        }

        internal static Health.Damage Hit(int damage, params Modifier[] modifiers)
        {
            // The modifiers go into a flag container, so any number of them, or none, can be
            // passed.
            return new Health.Damage { damage = damage, modifiers = new FlagEnumContainer<Modifier>(modifiers) };
        }

        [Fact]
        public void FlagEnumContainer_SetOperatorsAndEnumeration()
        {
            var a = new FlagEnumContainer<ValidTarget>(ValidTarget.Hostile, ValidTarget.Minion);
            var b = new FlagEnumContainer<ValidTarget>(ValidTarget.Ground, ValidTarget.Hostile);

            // Here == means the container holds the flag, and != means it does not.
            Assert.True(a == ValidTarget.Minion);
            Assert.False(a == ValidTarget.Ground);
            Assert.True(a != ValidTarget.Ground);
            Assert.False(a != ValidTarget.Hostile);
            // + is the union and - the difference. Enumeration follows a fixed order, not
            // insertion order, since a built as Hostile, Minion lists Minion first.
            Assert.Equal(new[] { ValidTarget.Minion, ValidTarget.Ground, ValidTarget.Hostile }, (a + b).ToArray());
            Assert.Equal(new[] { ValidTarget.Minion }, (a - b).ToArray());
            Assert.Equal(new[] { ValidTarget.Minion, ValidTarget.Hostile }, a.ToArray());
        }

        [Theory]
        [InlineData(false, false, 3, new[] { 1, 2, 2 })] // evaded
        [InlineData(true, false, 3, new[] { 0, 1, 1 })]  // highest level first, from the left
        [InlineData(true, true, 2, new[] { 0, 0, 2 })]   // piercing empties whole boxes
        public void Health_DamageFollowsModifiersAndBoxLevels(bool ignoreEvasion, bool armorPiercing, int damage, int[] expected)
        {
            Health health = NewHealth(3);
            Spell spell = health.gameObject.AddComponent<Spell>();
            // An evasion of 100 on the unit's spell data makes every hit evade unless it carries
            // IgnoreEvasion.
            spell.Data = new SpellData { evasion = 100 };
            health.AddArmor(2, 2);
            // AddArmor(2, 2) turns three level-1 boxes into {1, 2, 2}.
            Assert.Equal(new[] { 1, 2, 2 }, health.HealthList);
            var modifiers = new List<Modifier>();
            if (ignoreEvasion) modifiers.Add(Modifier.IgnoreEvasion);
            if (armorPiercing) modifiers.Add(Modifier.ArmorPiercing);

            health.DoDamage(Hit(damage, modifiers.ToArray()));

            // Worked case for 3 damage on {1, 2, 2}: two points lower the level-2 boxes to give
            // {1, 1, 1}, and the third empties the leftmost, giving {0, 1, 1}. Piercing 2 empties
            // the first two whole boxes, giving {0, 0, 2}.
            Assert.Equal(expected, health.HealthList);
            // CurHealth counts the boxes that are not empty.
            Assert.Equal(expected.Count(box => box > 0), health.CurHealth);
        }

        [Fact]
        public void Health_HealingRefillsEmptyBoxesFromTheRight()
        {
            Health health = NewHealth(4);
            health.DoDamage(Hit(3, Modifier.IgnoreEvasion));
            Assert.Equal(new[] { 0, 0, 0, 1 }, health.HealthList);

            // Negative damage heals, refilling the rightmost empty boxes first.
            health.DoDamage(Hit(-2));

            Assert.Equal(new[] { 0, 1, 1, 1 }, health.HealthList);
            Assert.Equal(3, health.CurHealth);
        }

        [Fact]
        public void Health_KillCodeKillsThroughArmorAndFiresDeathOnce()
        {
            Health health = NewHealth(4);
            health.AddArmor(4, 3);
            int deaths = 0, kills = 0;
            health.DeathCallback += go => deaths++;

            // SpellData.all kills through armour. The second hit lands on a dead unit and is
            // expected to fire neither callback again.
            health.DoDamage(Hit(SpellData.all), go => kills++);
            health.DoDamage(Hit(SpellData.all), go => kills++);

            Assert.True(health.IsDead());
            Assert.Equal(new[] { 0, 0, 0, 0 }, health.HealthList);
            Assert.Equal(1, deaths);
            Assert.Equal(1, kills);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Health_OnAServerWithoutClientDamageAndKillStillKill(bool kill)
        {
            // OnStartClient is not called, yet MaxHealth still fills the boxes.
            Health health = new GameObject("unit").AddComponent<Health>(); // not spawned on a client
            health.MaxHealth = 2;
            Assert.Equal(2, health.CurHealth);
            int deaths = 0;
            health.DeathCallback += go => deaths++;

            if (kill) health.Kill();
            else health.DoDamage(Hit(2, Modifier.IgnoreEvasion));

            Assert.Equal(0, health.CurHealth);
            Assert.Equal(1, deaths);
        }

        [Theory]
        [InlineData(false, new[] { false, true, true, true })]
        [InlineData(true, new[] { false, true, false, true })]
        public void Timer_UpdateAndCheckTimer(bool reset, bool[] expected)
        {
            var timer = new Timer(1f);
            var passed = new List<bool>();
            foreach (float seconds in new[] { 0.6f, 0.6f, 0.6f, 0.5f })
            {
                Engine.Step(seconds);
                // Elapsed times are 0.6, 1.2, 1.8 and 2.3. Without reset the timer stays passed
                // from 1.2 on. With reset, counting starts again after 1.2, so 1.8 is false and
                // 2.3 is true.
                passed.Add(timer.UpdateAndCheckTimer(reset));
            }
            Assert.Equal(expected, passed);
        }

        [Fact]
        public void CoroutineWrapper_StartingStopsTheRunningRoutine()
        {
            Owner owner = new GameObject("owner").AddComponent<Owner>();
            var wrapper = new CoroutineWrapper(owner);
            var log = new List<string>();
            int firstSteps = 0;

            wrapper.Start(Count(() => firstSteps++, 100), () => log.Add("first finished"), () => log.Add("first ended"));
            Engine.Step(0.1f);
            // Starting again stops the first routine: its end callback runs but its finish
            // callback does not.
            wrapper.Start(Count(() => { }, 2), () => log.Add("second finished"), () => log.Add("second ended"));
            // Read right after the second start, so any later growth would show the first routine
            // still running.
            int stoppedAt = firstSteps;
            Assert.True(wrapper.Running);
            for (int i = 0; i < 4; i++) Engine.Step(0.1f);

            Assert.Equal(stoppedAt, firstSteps);
            Assert.False(wrapper.Running);
            // The second routine runs for two frames and finishes within four steps, calling
            // finish and then end.
            Assert.Equal(new[] { "first ended", "second finished", "second ended" }, log);
        }

        private static IEnumerator Count(System.Action step, int frames)
        {
            // Runs the step once per frame, for the given number of frames.
            for (int i = 0; i < frames; i++) { step(); yield return null; }
        }

        [Fact]
        public void Mana_RegeneratesWhileEnabledUpToMax()
        {
            LoadGameData();
            Mana mana = new GameObject("player").AddComponent<Mana>();
            Engine.Step(0.5f);
            Assert.Equal(0.5f * Mana.Rate, mana.CurMana, 3);

            mana.ManaRate = 2f;
            Engine.Step(0.5f);
            // ManaRate multiplies the base rate: 0.5 × Rate, then 0.5 × 2 × Rate, giving 1.5 ×
            // Rate.
            Assert.Equal(1.5f * Mana.Rate, mana.CurMana, 3);

            mana.enabled = false;
            Engine.Step(0.5f);
            // A disabled component gains nothing.
            Assert.Equal(1.5f * Mana.Rate, mana.CurMana, 3);

            mana.enabled = true;
            Engine.Step(1000f);
            // A long wait stops at Max.
            Assert.Equal(Mana.Max, mana.CurMana);
        }

        [Fact]
        public void Mana_CastingPaysTheSpellCostAndRestoreGivesItBack()
        {
            ProfileManager profile = LoadGameData();
            Mana mana = new GameObject("player").AddComponent<Mana>();
            int cost = profile.xmlParser.Spells[7].cost;
            mana.CurMana = cost;

            // Mana exactly equal to the cost is enough to cast.
            Assert.True(mana.CanCastSpell(7));
            mana.CastSpell(7);
            Assert.Equal(0f, mana.CurMana);
            Assert.False(mana.CanCastSpell(7));

            mana.RestoreMana(7);
            Assert.Equal(cost, mana.CurMana);
            mana.CurMana = Mana.Max - 1;
            mana.RestoreMana(7);
            // Restoring from Max - 1 stops at Max.
            Assert.Equal(Mana.Max, mana.CurMana);
        }

        [Fact]
        public void Deck_HandIsTheDeckHeadAndPlayedCardsGoUnderTheRest()
        {
            Deck deck = new GameObject("player").AddComponent<Deck>();
            int hand = ProfileManager.MAX_CARDS_IN_HAND;
            List<int> cards = Enumerable.Range(1, hand + 3).ToList();

            deck.SpellDeck = cards;
            // The hand is the first MAX_CARDS_IN_HAND cards of the deck.
            Assert.Equal(cards.Take(hand), deck.Hand);

            var drawn = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                deck.DrawNewCard(1);
                drawn.Add(deck.Hand[1]);
            }
            // Each draw replaces slot 1 with the next card and puts the old one at the bottom.
            // Slot 1 first held card 2, which comes back after three draws.
            Assert.Equal(new[] { hand + 1, hand + 2, hand + 3, 2 }, drawn);
            // After four draws slot 1 holds card 2 again, so the hand matches the start.
            Assert.Equal(cards.Take(hand), deck.Hand);
        }

        [Fact]
        public void Deck_UnlockedSpellsFollowTheRewardsMatchSetupSaves()
        {
            ProfileManager profile = LoadGameData();
            // Valid cards are the castable ones with an id other than 0.
            List<int> valid = profile.xmlParser.Spells.Values.Where(s => s.id != 0 && s.isCastable).Select(s => s.id).ToList();
            List<int> rewards = MatchSetup.GetAllRewards();
            Assert.NotEmpty(rewards);

            // Without any saved unlocks, every reward card stays locked.
            Assert.Equal(valid.Except(rewards).OrderBy(id => id), Deck.GetUnlockedSpells().OrderBy(id => id));

            MatchSetup.UnlockAllSpells();
            Assert.Equal(valid.OrderBy(id => id), Deck.GetUnlockedSpells().OrderBy(id => id));
        }

        [Fact]
        public void Deck_MakeDeckWellFormedKeepsValidUnlockedCardsFillsAndCaps()
        {
            LoadGameData();
            List<int> starting = Deck.GetUnlockedSpells().OrderBy(id => id).ToList();
            int locked = MatchSetup.GetAllRewards()[0];
            var deck = new List<int> { starting[2], 0, 999, locked, starting[2], starting[0] };

            // Dropped: 0, the unknown 999, the locked reward and the repeated card. The kept cards
            // keep their order, and the other unlocked ids then follow in ascending order.
            Deck.MakeDeckWellFormed(ref deck);
            Assert.Equal(new[] { starting[2], starting[0] }.Concat(starting.Where(id => id != starting[0] && id != starting[2])), deck);

            MatchSetup.UnlockAllSpells();
            deck = new List<int> { locked };
            // Once everything is unlocked, the reward card is kept first, and the deck is filled
            // with distinct cards up to MAX_CARDS_IN_DECK.
            Deck.MakeDeckWellFormed(ref deck);
            Assert.Equal(ProfileManager.MAX_CARDS_IN_DECK, deck.Count);
            Assert.Equal(locked, deck[0]);
            Assert.Equal(deck.Count, deck.Distinct().Count());
        }

        [Fact]
        public void ActionGroup_ActRunsChildrenInRankOrderUntilOneEnds()
        {
            var log = new List<int>();
            var group = new ActionGroup(1);
            group.AddAction(7, new RankProbe(log, 7));
            group.AddAction(2, new RankProbe(log, 2));
            group.AddAction(5, new RankProbe(log, 5, true));

            Assert.True(group.Act());
            // Ranks are added as 7, 2, 5 but run as 2, 5. Rank 5 returns true and ends the turn
            // before 7 runs.
            Assert.Equal(new[] { 2, 5 }, log);
        }

        [Fact]
        public void Spell_DataWithoutHandlerIsKept()
        {
            Spell spell = Engine.CreatePrefab("prefab").AddComponent<Spell>();
            Assert.Null(spell.sdHandler);

            // With no handler, the setter keeps the data as given.
            spell.Data = new SpellData { id = 4, hp = 3 };

            Assert.Equal(4, spell.Data.id);
        }

        [Fact]
        public void MatchSetup_BotSettingsClearAndRewardsLeaveTheMapListAlone()
        {
            LoadGameData();
            MatchSetup setup = new GameObject("MatchSetup").AddComponent<MatchSetup>();
            List<int> mapRewards = SummonersLeague.Menu.Map.mapData.First(p => p.rewards.Count > 1).rewards;
            List<int> before = mapRewards.ToList();
            // Marks the first map reward as already unlocked.
            PlayerPrefs.SetString("UnlockedSpells", before[0].ToString());

            setup.MatchRewards = mapRewards;

            Assert.Equal(before, mapRewards);
            // The setter leaves out rewards that are already unlocked and leaves the map's own
            // list unchanged.
            Assert.Equal(before.Skip(1), setup.MatchRewards);

            setup.BotOpponentSettings = new MatchSetup.BotSettings { opponentID = 2 };
            Assert.Equal(2, setup.BotOpponentSettings.Value.opponentID);
            // The settings are nullable, and null clears them.
            setup.BotOpponentSettings = null;
            Assert.Null(setup.BotOpponentSettings);
        }

        [Fact]
        public void ZoneManager_GetBoundsEnclosesEveryZone()
        {
            ZoneManager zones = new GameObject("Zones").AddComponent<ZoneManager>();
            var positions = new Dictionary<string, Vector3>
            {
                { "Mid_NorthWest", new Vector3(-4, 0, 4) }, { "Mid_SouthWest", new Vector3(-4, 0, -4) },
                { "Mid_NorthEast", new Vector3(4, 0, 4) }, { "Mid_SouthEast", new Vector3(4, 0, -4) },
                { "East_Area", new Vector3(10, 0, 0) }, { "West_Area", new Vector3(-10, 0, 0) },
            };
            foreach (var zone in positions)
            {
                var area = new GameObject(zone.Key);
                area.transform.SetParent(zones.transform);
                area.transform.position = zone.Value;
                BoxCollider box = area.AddComponent<BoxCollider>();
                // A BoxCollider's size defaults to 1, and East_Area is given 4 by 1 by 8.
                if (zone.Key == "East_Area") box.size = new Vector3(4, 1, 8);
                SetField(zones, zone.Key, box);
                // Each zone gets a child with a MeshRenderer, and the manager gets a
                // castIndicator, so the first step raises no exceptions.
                var mesh = new GameObject("Mesh");
                mesh.transform.SetParent(area.transform);
                mesh.AddComponent<MeshRenderer>();
            }
            SetField(zones, "castIndicator", new GameObject("CastIndicator").transform);
            Engine.Step(0.02f);
            Assert.Empty(Engine.Exceptions);

            Bounds bounds = zones.GetBounds(new FlagEnumContainer<ZoneManager.Zone>(ZoneManager.Zone.East_Area, ZoneManager.Zone.Mid_NorthWest));

            // Mid_NorthWest spans x -4.5 to -3.5 and z 3.5 to 4.5. East_Area spans x 8 to 12 and z
            // -4 to 4. Their union runs from (-4.5, -0.5, -4) to (12, 0.5, 4.5).
            Assert.Equal(new Vector3(-4.5f, -0.5f, -4f), bounds.min);
            Assert.Equal(new Vector3(12f, 0.5f, 4.5f), bounds.max);
        }

        [Fact]
        public void SummonerHealth_ADestroyedDisplayIsNotBoundToALaterSummoner()
        {
            StartGame();
            ProfileManager.Instance.playerNet = Engine.CreatePrefab("Player").AddComponent<PlayerNetwork>();
            SpriteNumbers numbers = new GameObject("Numbers").AddComponent<SpriteNumbers>();
            UnityEngine.UI.Text text = new GameObject("Text").AddComponent<UnityEngine.UI.Text>();
            SetField(numbers, "numberText", text);
            SummonerHealth display = new GameObject("OpponentHealth").AddComponent<SummonerHealth>();
            display.localSummoner = false;
            SetField(display, "spriteNumbers", numbers);
            Engine.Step(0.02f); // no summoner yet: it waits for one
            // The display is destroyed while still waiting, before any summoner exists.
            Object.Destroy(display.gameObject);
            Engine.Step(0.02f);

            GameObject summoner = Engine.CreatePrefab("Summoner");
            summoner.AddComponent<Health>();
            Spell spell = summoner.AddComponent<Spell>();
            spell.Data = new SpellData { id = 0 };
            spell.clientID = 5;
            UnitManager.Register(spell);
            // Registering a summoner later must not write into the text of the destroyed display.
            UnitManager.Unregister(spell);

            Assert.True(string.IsNullOrEmpty(text.text), text.text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MenuSpellCard_LockingAnActiveCardDeactivatesIt()
        {
            var go = new GameObject("MenuSpellCard");
            // The object is built inactive, so the card's Awake waits until every field is set and
            // the object is activated.
            go.SetActive(false);
            MenuSpellCard card = go.AddComponent<MenuSpellCard>();
            card.spellCardImage = go.AddComponent<UnityEngine.UI.Image>();
            foreach (string field in new[] { "infoButton_Below", "infoButton_Above" })
                SetField(card, field, new GameObject(field).AddComponent<UnityEngine.UI.Button>());
            foreach (string field in new[] { "backglow", "border" })
                SetField(card, field, new GameObject(field).AddComponent<UnityEngine.UI.Image>());
            go.SetActive(true);
            card.SetActive(true);
            Assert.True(card.Active);

            card.SetLocked(true);

            Assert.True(card.Locked);
            Assert.False(card.Active);
        }

        private static MenuSpellCard NewMenuSpellCard()
        {
            var go = new GameObject("MenuSpellCard");
            go.SetActive(false);
            MenuSpellCard card = go.AddComponent<MenuSpellCard>();
            card.spellCardImage = go.AddComponent<UnityEngine.UI.Image>();
            foreach (string field in new[] { "infoButton_Below", "infoButton_Above" })
            {
                var button = new GameObject(field);
                // The buttons here get RectTransforms, unlike in the test above.
                button.AddComponent<RectTransform>();
                SetField(card, field, button.AddComponent<UnityEngine.UI.Button>());
            }
            foreach (string field in new[] { "backglow", "border" })
                SetField(card, field, new GameObject(field).AddComponent<UnityEngine.UI.Image>());
            go.SetActive(true);
            return card;
        }

        [Fact]
        public void MenuSpellCard_ActivatingReportsNoDeactivation()
        {
            MenuSpellCard card = NewMenuSpellCard();
            var deactivated = new List<int>();
            card.OnSpellDeactivatedCallback += deactivated.Add;

            card.SetActive(true);

            Assert.Empty(deactivated);
        }

        [Fact]
        public void MenuSpellCard_InternalOffsetOfAFullHeightCardCentresIt()
        {
            MenuSpellCard card = NewMenuSpellCard();
            RectTransform rect = card.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;

            // For a card stretched to full height, the offset is expected to put the image pivot
            // at y 0.5.
            card.SetInternalOffset(100, 100);

            Assert.Equal(0.5f, card.spellCardImage.rectTransform.pivot.y);
        }

        [Fact]
        public void MyGridLayout_ClosestPicksTheShapeWhoseCellsFitTheContainer()
        {
            var go = new GameObject("Grid");
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
            for (int i = 0; i < 4; i++) new GameObject("Cell").AddComponent<RectTransform>().SetParent(go.transform);
            MyGridLayout grid = go.AddComponent<MyGridLayout>();
            grid.layout = MyGridLayout.Layout.Closest;
            grid.preserveAspectRatio = true;
            grid.preferredSizeOfChildren = new Vector2(100, 100);

            Engine.Step(0.02f);

            // Four cells of preferred size 100 by 100 in a 200 by 100 container are expected to
            // give the grid (4, 1).
            Assert.Equal(new Vector2(4, 1), grid.grid);
        }
    }
}
