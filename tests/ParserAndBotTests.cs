/*
 * Feeds small XML documents to the spell and map parsers and checks the fields they fill,
 * including defaults, duplicate ids and malformed text. Several runs go through WithDecimalComma,
 * so fractional values must read the same under a culture whose decimal separator is a comma. The
 * tutorial tests build a handler around a stub bubble with NewTutorial and advance the engine
 * clock to see which text is shown. Further tests stack SpellDataHandler modifiers, drive Map
 * progression through OnMatchOver with its values kept in PlayerPrefs, and check a ClassicBot's
 * card choice against a fixed hand. The tests rely on helpers such as Engine, StartGame, Run and
 * SetField.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using SummonersLeague.Ability;
using SummonersLeague.Bot;
using SummonersLeague.Menu;
using SummonersLeague.Onboarding.Tutorial;
using UnityEngine;
using Xunit;
using AbilityType = SummonersLeague.Ability.Type;
using ActionData = SummonersLeague.Action.Data;
using ActionType = SummonersLeague.Action.Type;
using Parameter = SummonersLeague.Action.Parameter;
using Zone = SummonersLeague.ZoneManager.Zone;

namespace SummonersLeague.Tests
{
    public class ParserAndBotTests : SceneTest
    {
        /// <summary>
        /// LoadXml throws on malformed markup, so the test strings must stay well-formed even where
        /// a value inside them is meant to be bad.
        /// </summary>
        private static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void SpellParser_SpellsOverrideTheDefaultsAndBadTextFollowsEachFieldsRule()
        {
            // The parser fills this dictionary by spell id through the ref parameter.
            var spells = new Dictionary<int, SpellData>();
            // read alike where the decimal separator is a comma
            WithDecimalComma(() => SpellParser.ParseXMLDocument(Doc(@"<spells>
<default castable='true'><cost>9</cost><size>2</size><target>hostile|creature</target><castzone>friendlyhalf</castzone></default>
<minions><spell name='Attr' flying='True'><name>Knight</name><id>5</id><cost>cheap</cost><size>big</size><dmg>all</dmg>
  <action group='2' Range='1.5' Speed='3'>MeleeAttack</action><action group='2' Damage='x'>NavMeshMovement</action>
  <ability onspawn='undo' onhit='yes' Range='2.5' Power='x'>Taunt</ability>
  <target>!hostile|minion|friendly|bogus</target><target id='1'>ground</target><castzone>mid</castzone><castzone>!midwest|hostileside</castzone></spell></minions>
<supports><spell><id>x</id><dmg>-2</dmg></spell><spell name='Copy' castable='no'><id>5</id></spell></supports>
</spells>"), ref spells));

            // Only ids 0 and 5 remain. The support whose id is 'x' falls back to the default id 0,
            // and 'Copy' repeats id 5, so it adds no entry of its own.
            Assert.Equal(new[] { 0, 5 }, spells.Keys.OrderBy(id => id));
            SpellData knight = spells[5]; // the first spell of an id wins
            // bad cost text writes 0, bad size text keeps the default's
            Assert.Equal(new object[] { "Knight", true, true, true, 0, 2f, SpellData.all },
                new object[] { knight.name, knight.isMinion, knight.isCastable, knight.isFlying, knight.cost, knight.Size, knight.dmg });
            // Both actions name group 2, and their rank follows their order inside the group:
            // melee gets 0 and movement gets 1.
            ActionData melee = knight.Actions[ActionType.MeleeAttack], move = knight.Actions[ActionType.NavMeshMovement];
            Assert.Equal(new[] { 2, 0, 2, 1 }, new[] { melee.group, melee.groupRank, move.group, move.groupRank });
            // Speed='3' is expected to be missing from the melee parameters. On the movement, the
            // unreadable Damage='x' is still expected, with the value 0.
            Assert.Equal(new Dictionary<Parameter, float> { { Parameter.Range, 1.5f } }, melee.parameters);
            Assert.Equal(new Dictionary<Parameter, float> { { Parameter.Damage, 0f } }, move.parameters);
            Information taunt = knight.Abilities[AbilityType.Taunt];
            // The test expects onspawn='undo' to read as true and onhit='yes' to read as false.
            Assert.Equal(new Dictionary<TriggerType, bool> { { TriggerType.OnSpawn, true }, { TriggerType.OnHit, false } }, taunt.triggers);
            // Ability parameters are keyed by their attribute name, and the unreadable Power='x'
            // is kept with the value 0.
            Assert.Equal(new Dictionary<string, float> { { "Range", 2.5f }, { "Power", 0f } }, taunt.parameters);
            // The spell's own target replaces the default's. From '!hostile|minion|friendly|bogus'
            // only Minion and Friendly are expected, so the '!' entry and the unknown name are
            // left out.
            Assert.Equal(new[] { ValidTarget.Minion, ValidTarget.Friendly }, knight.ValidTargets[0].ToArray());
            // The target with id='1' fills the second target slot, apart from slot 0.
            Assert.Equal(new[] { ValidTarget.Ground }, knight.ValidTargets[1].ToArray());
            // The two castzone elements combine. Together they are expected to leave only the
            // eastern mid zones plus West_Area.
            Assert.Equal(new[] { Zone.Mid_NorthEast, Zone.Mid_SouthEast, Zone.West_Area }, knight.CastZones.ToArray());

            SpellData support = spells[0]; // a bad id keeps the default's; the defaults were not changed by the knight
            // Castable stays true because castable='no' belongs to the dropped 'Copy'. Cost 9
            // comes from the default, and a negative dmg is kept as written.
            Assert.Equal(new object[] { false, true, 9, -2 }, new object[] { support.isMinion, support.isCastable, support.cost, support.dmg });
            // The default text 'hostile|creature' is expected to read as Minion, Summoner and
            // Hostile, in this order.
            Assert.Equal(new[] { ValidTarget.Minion, ValidTarget.Summoner, ValidTarget.Hostile }, support.ValidTargets[0].ToArray());
            // The default castzone 'friendlyhalf' gives the eastern mid zones plus East_Area, the
            // opposite side from the knight's 'hostileside'.
            Assert.Equal(new[] { Zone.Mid_NorthEast, Zone.Mid_SouthEast, Zone.East_Area }, support.CastZones.ToArray());
        }

        [Fact]
        public void MapParser_PointsOpponentsAndTextsWithBadText()
        {
            var points = new List<Map.MapData>();
            var opponents = new List<Map.OpponentData>();
            // The dictionary starts with "z" for the drag level, to show that parsed texts are
            // appended to an existing list, not swapped in for it.
            var texts = new Dictionary<TutorialManager.TutorialLevel, List<string>> { { TutorialManager.TutorialLevel.DRAG_TUTORIAL, new List<string> { "z" } } };
            MapParser.ParseMapXML(Doc(@"<map>
<tutorial><tutorial_text stage='ingame'><text>a</text><text>b</text></tutorial_text><tutorial_text stage='Menu'><text>c</text></tutorial_text></tutorial>
<map_point><title>One</title><active>false</active><bot_type weights='2'>Tutorial</bot_type><opponent>3</opponent><opponent_health>12</opponent_health>
  <startmana>lots</startmana><manarate>0.5</manarate><deck>1, 2, x, 3,4</deck><rewards>5, 6</rewards><arena>snow</arena></map_point>
<map_point><title>Two</title><active>False</active><bot_type>boss</bot_type><arena>Snow</arena></map_point>
<opponents><opponent><id>3</id><name>Ranger</name><picture_id>x</picture_id><texture_id>4</texture_id></opponent></opponents>
</map>"), ref points, ref texts, ref opponents);
            // Stage 'ingame' maps to the drag level and stage 'Menu' maps to DONE. The parsed
            // texts follow the seeded "z".
            Assert.Equal(new[] { "z", "a", "b" }, texts[TutorialManager.TutorialLevel.DRAG_TUTORIAL]);
            Assert.Equal(new[] { "c" }, texts[TutorialManager.TutorialLevel.DONE]);
            Assert.Equal(new[] { "One", "Two" }, points.Select(p => p.title));
            MatchSetup.BotSettings one = points[0].botSettings, two = points[1].botSettings;
            // weights='2' becomes botWeightsID 2. The unreadable startmana 'lots' becomes 0, and
            // 'snow' selects the snow arena.
            Assert.Equal(new object[] { false, Bot.Type.Tutorial, 2, 3, 12, 0f, 0.5f, ArenaHelper.ArenaType.SnowArena },
                new object[] { one.active, one.botType, one.botWeightsID, one.opponentID, one.health, one.startMana, one.manaRate, points[0].arenaType });
            // Deck text '1, 2, x, 3,4' yields only 1 and 2, so reading stops at the first bad
            // entry. Joined with rewards 5 and 6, this gives 1, 2, 5, 6.
            Assert.Equal(new[] { 1, 2, 5, 6 }, one.Deck.Concat(points[0].rewards));
            // The second point's 'False', 'boss' and 'Snow' are expected to leave active true, the
            // bot Classic and the arena ClassicArena.
            Assert.Equal(new object[] { true, Bot.Type.Classic, ArenaHelper.ArenaType.ClassicArena }, new object[] { two.active, two.botType, points[1].arenaType });
            Map.OpponentData ranger = Assert.Single(opponents);
            // The unreadable picture_id 'x' becomes 0, while texture_id 4 is read normally.
            Assert.Equal(new object[] { 3, "Ranger", 0, 4 }, new object[] { ranger.id, ranger.name, ranger.picture_id, ranger.texture_id });
        }

        /// <summary>Runs the action as on a device whose numbers use a decimal comma.</summary>
        private static void WithDecimalComma(System.Action action)
        {
            // The current culture is saved first and restored in the finally block, so a failing
            // action cannot leave the comma culture set for later tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // InvariantCulture is read-only, so a clone is needed before its number format can be
            // changed.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // With '.' as the group separator, a culture-bound float.Parse reads "2.5" as 25 and
            // does not fail, so a parser that ignores culture gives a wrong value the asserts can
            // catch.
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try { action(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void MapParser_FractionsReadTheSameWhereTheDecimalSeparatorIsAComma()
        {
            var points = new List<Map.MapData>();
            var opponents = new List<Map.OpponentData>();
            var texts = new Dictionary<TutorialManager.TutorialLevel, List<string>>();
            WithDecimalComma(() => MapParser.ParseMapXML(Doc("<map><map_point><startmana>2.5</startmana><manarate>0.5</manarate></map_point></map>"),
                ref points, ref texts, ref opponents));
            // Both fractions must come back unchanged. Read with the comma culture, they would
            // become 25 and 5.
            Assert.Equal(new[] { 2.5f, 0.5f }, new[] { points[0].botSettings.startMana, points[0].botSettings.manaRate });
        }

        /// <summary>
        /// A stub TutorialUI whose hooks do nothing, so the handler can run without real UI.
        /// HandleScript ends at once for every command.
        /// </summary>
        private class Bubble : TutorialUI
        {
            public override void Init() { }
            public override void Show() { }
            public override void Hide() { }
            public override IEnumerator HandleScript(string command, string data) { yield break; }
        }

        /// <summary>A handler on a bubble with the given texts for the drag and menu levels; answers the bubble's text.</summary>
        private static UnityEngine.UI.Text NewTutorial(out TutorialHandler handler, out Bubble bubble, string[] drag, string[] menu)
        {
            // tutorialTexts is static, so each call replaces the texts seen by every handler. The
            // menu level gets its own list apart from the drag level.
            TutorialHandler.tutorialTexts = new Dictionary<TutorialManager.TutorialLevel, List<string>> {
                { TutorialManager.TutorialLevel.DRAG_TUTORIAL, drag.ToList() }, { TutorialManager.TutorialLevel.MENU_TUTORIAL, menu.ToList() } };
            var go = new GameObject("Bubble");
            bubble = go.AddComponent<Bubble>();
            UnityEngine.UI.Text text = go.AddComponent<UnityEngine.UI.Text>();
            // The handler's output lands in this Text through the bubble's speechBubbleText field,
            // which is what the tests read back.
            SetField(bubble, "speechBubbleText", text);
            handler = new TutorialHandler(bubble);
            return text;
        }

        [Fact]
        public void TutorialHandler_ANewLevelStartsAtItsFirstText()
        {
            UnityEngine.UI.Text text = NewTutorial(out TutorialHandler handler, out Bubble bubble, new[] { "a" }, new[] { "b", "c" });
            handler.Show(TutorialManager.TutorialLevel.DRAG_TUTORIAL);
            // One step lets the first text of the level appear.
            Engine.Step(0.1f);
            bubble.OnClick(); // past the last text: the drag level is over

            handler.Show(TutorialManager.TutorialLevel.MENU_TUTORIAL);
            Engine.Step(0.1f);

            // The menu level shows its first text "b", and does not carry on from where the drag
            // level stopped.
            Assert.Equal("b", text.text);
        }

        [Fact]
        public void TutorialHandler_AFractionalWaitLastsAsWrittenWhereTheDecimalSeparatorIsAComma()
        {
            // The text waits 0.5 seconds and then shows "x". Ten steps of 0.1 add up to 1 second,
            // past the wait. If the wait were read as 5 under the comma culture, "x" would not be
            // shown yet.
            UnityEngine.UI.Text text = NewTutorial(out TutorialHandler handler, out Bubble bubble, new[] { "<wait=0.5>x" }, new string[0]);
            WithDecimalComma(() =>
            {
                handler.Show(TutorialManager.TutorialLevel.DRAG_TUTORIAL);
                for (int i = 0; i < 10; i++) Engine.Step(0.1f);
            });

            Assert.Equal("x", text.text);
        }

        [Fact]
        public void SpellDataHandler_ModifiersStackAndTheirRemovalRestoresTheBase()
        {
            var added = new List<ActionType>();
            var removed = new List<ActionType>();
            int modified = 0;
            // The three callbacks record each action type added, each action type removed, and how
            // often the data changed.
            var handler = new SpellDataHandler(a => added.Add(a.type), a => removed.Add(a.type), () => modified++);
            var baseData = new SpellData { hp = 4, movespd = 2 };
            baseData.Actions[ActionType.MeleeAttack] = new ActionData { type = ActionType.MeleeAttack };
            handler.SData = baseData;
            // Each modifier adds hp and multiplies MovespdScale. Both modifiers bring a healer.
            SpellData first = new SpellData { hp = 2, MovespdScale = 0.5f }, second = new SpellData { hp = 1, MovespdScale = 0.5f };
            first.Actions[ActionType.Healer] = second.Actions[ActionType.Healer] = new ActionData { type = ActionType.Healer };
            // The first modifier shares the base's MeleeAttack, so only the Healer counts as new.
            first.Actions[ActionType.MeleeAttack] = baseData.Actions[ActionType.MeleeAttack];

            var removeFirst = handler.AddModifier(first);
            var removeSecond = handler.AddModifier(second);
            Assert.Equal(new[] { ActionType.Healer }, added); // only actions the data does not have yet
            // hp is 4 + 2 + 1 = 7, and the scale is 0.5 × 0.5 = 0.25. Comparing the data with an
            // action type is true here because the modifiers brought the healer.
            Assert.Equal(new object[] { 7, 0.25f, true }, new object[] { handler.SData.hp, handler.SData.MovespdScale, handler.SData == ActionType.Healer });

            // GetOriginalSpellData gives the data without modifiers. Assigning it back after the
            // edit applies the modifiers again, so hp is 10 + 2 + 1 = 13.
            SpellData changed = handler.GetOriginalSpellData();
            changed.hp = 10;
            handler.SData = changed;
            Assert.Equal(13, handler.SData.hp);

            removeFirst(null);
            Assert.Empty(removed); // the second modifier still brings the healer
            // With only the second modifier left, hp is 10 + 1 = 11.
            Assert.Equal(11, handler.SData.hp);
            removeSecond(null);
            Assert.Equal(new[] { ActionType.Healer }, removed);
            SpellData back = handler.SData;
            // Once both modifiers are removed, the edited base is back: hp 10, movespd 2, scale 1,
            // no healer, and melee still present.
            Assert.Equal(new object[] { 10, 2f, 1f, false, true }, new object[] { back.hp, back.movespd, back.MovespdScale, back == ActionType.Healer, back == ActionType.MeleeAttack });
            // The change callback is expected to have run four times over this whole sequence.
            Assert.Equal(4, modified);
        }

        [Fact]
        public void Map_WinAtTheFurthestPointUnlocksTheNextAndTheLastOpensTheHarderLevel()
        {
            PlayerPrefs.SetInt("SUMMONER_FINISHED", 1);
            StartGame();
            // selected is a private static field, so it is set through reflection to choose the
            // map point.
            FieldInfo selected = typeof(Map).GetField("selected", BindingFlags.Static | BindingFlags.NonPublic);
            float rate = Map.mapData[1].botSettings.manaRate;
            Map.SetMapSettings(1);
            // SetMapSettings copies the point's mana rate into the bot opponent settings.
            Assert.Equal(rate, MatchSetup.Instance.BotOpponentSettings.Value.manaRate);
            int last = Map.mapData.Count - 1;
            bool cleared;
            for (int point = 0; point <= last; point++)
            {
                selected.SetValue(null, point); // as tapping the point does
                // A loss never moves the unlock pointer.
                Map.OnMatchOver(false, out cleared);
                Assert.Equal(point, Map.LastUnlocked);
                Map.OnMatchOver(true, out cleared);
                // cleared turns true only when the last point is won.
                Assert.Equal(point == last, cleared);
                if (point == last) break;
                Assert.Equal(point + 1, Map.LastUnlocked);
                // The new unlock is also saved under "LastMapUnlocked".
                Assert.Equal(point + 1, PlayerPrefs.GetInt("LastMapUnlocked"));
                Map.OnMatchOver(true, out cleared); // no longer the furthest point
                Assert.Equal(new[] { point + 1, 0 }, new[] { Map.LastUnlocked, Map.LastUnlockedDifficultyLevel });
            }

            // After the last point is cleared, the harder level 1 opens and the unlock and
            // selection go back to point 1.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { Map.LastUnlockedDifficultyLevel, Map.LastUnlocked, Map.Selected });
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { "LastDifficultyLevelUnlocked", "LastMapUnlocked", "ActualLastMapUnlocked", "VictoryScreenShowed" }.Select(key => PlayerPrefs.GetInt(key)));
            Map.SetMapSettings(1);
            // The harder level scales the rate, for example 0.5 becomes 0.75 × 0.5 + 0.25 = 0.625.
            Assert.Equal(0.75f * rate + 0.25f, MatchSetup.Instance.BotOpponentSettings.Value.manaRate);
            // The rate stored in mapData stays the same, so the harder rate is worked out for the
            // match settings only.
            Assert.Equal(rate, Map.mapData[1].botSettings.manaRate);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>Default weights value the Sneak 8.4 (cost 2), the Grunt 6.55 (2), the Rock Thrower 7.6 (3), the Brute 17.925 (4).</summary>
        [Theory]
        [InlineData(0, 0, 4, 109)]   // empty field: the best value per cost; Disintegration has no target
        [InlineData(4, 0, 1, 109)]   // its own Sneak on the field quarters another Sneak's score
        [InlineData(0, 3, 109, 109)] // removing the player's Brute beats adding a Sneak
        [InlineData(4, 3, 3, 3)]     // behind, a second Sneak's loss is quadrupled, not quartered
        [InlineData(4, 3, 1, 108)]   // Earthshake, with nothing frozen, costs what it costs
        public void ClassicBot_CastsTheCardThatRaisesItsStrengthMostOnceItHasMoreManaThanItCosts(int botUnit, int playerUnit, int expected, int fourthCard)
        {
            MatchTests.StartMatch();
            PlayerNetwork botNet = MatchTests.Bot.PlayerNetwork;
            // The bot's own unit is cast at x = -6 before the check, so it is on the field.
            if (botUnit != 0) Assert.True(MatchTests.Bot.CastSpell(botUnit, new Vector3(-6, 0, 0)));
            MatchTests.Me.manabar.CurMana = Mana.Max;
            // With full mana, the player drags the card from its hand slot to screen point 540,
            // 700.
            if (playerUnit != 0) Run("drag " + MatchTests.Hand + MatchTests.Me.deck.Hand.IndexOf(playerUnit) + " 540 700");
            Run("wait 1");
            // Only the units placed above are on the field, not counting summoners.
            Assert.Equal(new[] { botUnit, playerUnit }.Count(id => id != 0), UnitManager.GetAllUnits().Count(u => !UnitManager.IsSummoner(u)));
            // Setting a fixed deck makes the hand known. Only the fourth card differs between
            // cases.
            botNet.deck.SpellDeck = new List<int> { 1, 2, 4, fourthCard, 5 };
            List<int> hand = botNet.deck.Hand.ToList();
            var bot = new ClassicBot(MatchTests.Bot);

            botNet.manabar.CurMana = Mana.Max;
            bot.CastSpellCheck(); // the first check only picks
            Assert.Equal(hand, botNet.deck.Hand);
            // Mana exactly equal to the chosen card's cost must not cast it, since the bot needs
            // more mana than the cost.
            botNet.manabar.CurMana = ProfileManager.Instance.xmlParser.Spells[expected].cost;
            bot.CastSpellCheck();
            Assert.Equal(hand, botNet.deck.Hand);
            botNet.manabar.CurMana = Mana.Max;
            bot.CastSpellCheck();

            // After the full-mana check, exactly one card has left the hand, and it must be the
            // expected one.
            Assert.Equal(expected, Assert.Single(hand.Except(botNet.deck.Hand)));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
