/*
 * Loads the game data and checks the parsed result against the XML resource files and against
 * known field values of single spells. The first test compares the spell ids and the map point
 * titles and rewards with what the files hold. The second reads flags, action types, targets,
 * ability triggers, parameters and cast zones from chosen spells.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SummonersLeague.Ability;
using SummonersLeague.Menu;
using UnityEngine;
using Xunit;
using ActionType = SummonersLeague.Action.Type;
using AbilityType = SummonersLeague.Ability.Type;

namespace SummonersLeague.Tests
{
    public class DataTests : EngineTest
    {
        /// <summary>
        /// Reads Resources/&lt;name&gt;.xml beside the test binaries.
        /// </summary>
        private static XDocument Xml(string name)
        {
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".xml"));
        }

        [Fact]
        public void XMLParser_LoadsEverySpellAndMapPointTheFilesHold()
        {
            ProfileManager profile = LoadGameData();

            Assert.Empty(Engine.Exceptions);
            Assert.True(XMLParser.Loaded);
            Assert.Same(GameObject.Find("ScriptManager").GetComponent<XMLParser>(), profile.xmlParser);
            // Both id lists are sorted, so the order of spells in the file does not matter.
            var ids = Xml("spells").Descendants("spell").Select(s => int.Parse(s.Element("id").Value)).OrderBy(id => id);
            Assert.Equal(ids, profile.xmlParser.Spells.Keys.OrderBy(id => id));
            var points = Xml("map").Descendants("map_point").ToList();
            Assert.Equal(points.Select(p => p.Element("title").Value), Map.mapData.Select(p => p.title));
            // Each rewards text such as "4, 5" is split on ", " into ints and compared per point,
            // in file order.
            Assert.Equal(points.Select(p => p.Element("rewards").Value.Split(", ").Select(int.Parse)), Map.mapData.Select(p => p.rewards));
        }

        [Fact]
        public void SpellData_FieldsAsWrittenInTheData()
        {
            var spells = LoadGameData().xmlParser.Spells;

            SpellData brute = spells[3];
            Assert.True(brute.isMinion && brute.isCastable);
            // SpellData compared with == against an action type or target flag is a membership
            // test, so one spell matches several values at once.
            Assert.True(brute == ActionType.MeleeAttack && brute == ActionType.NavMeshMovement);
            Assert.True(brute != ActionType.RangedAttack);
            Information taunt = brute.Abilities[AbilityType.Taunt];
            // Taunt's OnSpawn entry is present but holds false, while Unroot's onspawn="undo"
            // holds true.
            Assert.False(taunt.triggers[TriggerType.OnSpawn]);
            Assert.Equal(3f, taunt.parameters["Range"]);
            // The Boost keys must be exactly OnKill and nothing else.
            Assert.Equal(new[] { TriggerType.OnKill }, brute.Abilities[AbilityType.Boost].triggers.Keys);
            Assert.True(spells[7].Abilities[AbilityType.Unroot].triggers[TriggerType.OnSpawn]); // onspawn="undo"
            Assert.Equal(new[] { ZoneManager.Zone.Mid_NorthEast, ZoneManager.Zone.Mid_SouthEast, ZoneManager.Zone.East_Area }, brute.CastZones.ToArray());

            SpellData heal = spells[103];
            Assert.False(heal.isMinion);
            Assert.True(heal == ValidTarget.Friendly && heal == ValidTarget.Minion && heal == ValidTarget.Summoner && heal == ValidTarget.Damaged);
            Assert.False(heal == ValidTarget.Hostile);
            Assert.Equal(6, heal.CastZones.Count());
            // Spell 109's dmg holds the SpellData.all marker rather than a plain amount.
            Assert.Equal(SpellData.all, spells[109].dmg);
            // Spell 0 is loaded but cannot be cast.
            Assert.False(spells[0].isCastable);
        }
    }
}
