/*
 * Loads spell and minion definitions from an XML document into a dictionary keyed by spell id,
 * after applying global game settings from settings elements to static fields on other classes.
 * Each spell starts as a clone of a default SpellData, built from default elements when the
 * document has any and from GetDefaultData otherwise, and ParseSpellData then overlays whatever
 * the spell element sets. Child elements are dispatched to helpers for actions, abilities, target
 * masks and cast zones. Target and zone lists are '|'-separated tokens, where a leading '!'
 * removes a flag instead of adding it. Within a spell, element and attribute names are lowercased
 * before they are matched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SummonersLeague.Action;
using SummonersLeague.Ability;
using SummonersLeague.Bot;
using SummonersLeague.Onboarding.Tutorial;
using System.Xml;
using UnityEngine;

namespace SummonersLeague
{
	public class SpellParser
	{
		#region Class variables
		/// <summary>
		/// This character splits target and cast-zone text into tokens, e.g. "hostile|minion".
		/// </summary>
		protected const char Separator = '|';
		/// <summary>
		/// A token that starts with this character subtracts its flag instead of adding it, e.g.
		/// "!summoner".
		/// </summary>
		protected const char Negator = '!';
		#endregion

		#region Public methods
		public static void ParseXMLDocument(XmlDocument xmlDoc, ref Dictionary<int, SpellData> dict)
		{
			// Load settings
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName("settings");
			foreach (XmlNode node in nodeList)
			{
				ParseSettings(node);
			}
			
			// Load default data
			SpellData defaultData = new SpellData();
			// Several default elements are parsed in turn into one SpellData that starts from a
			// plain new SpellData, so later ones override earlier fields, and GetDefaultData's
			// values are not used in that case.
			nodeList = xmlDoc.GetElementsByTagName("default");

			if (nodeList.Count > 0)
			{
				foreach (XmlNode node in nodeList)
				{
					ParseSpellData(node, ref defaultData);
				}
			}
			else
			{
				defaultData = GetDefaultData();
			}

			// Load spell data
			nodeList = xmlDoc.GetElementsByTagName("spell");
			foreach (XmlNode node in nodeList)
			{
				SpellData spell = SpellData.Clone(defaultData);
				// isMinion depends only on whether the spell's parent element is named minions,
				// because ParseSpellData never sets it.
				spell.isMinion = (node.ParentNode.Name == "minions");
				ParseSpellData(node, ref spell);
				// For duplicate ids the first spell in document order is kept; a spell with no
				// parsable id keeps the default's id.
				if (!dict.ContainsKey(spell.id))
				{
					dict.Add(spell.id, spell);
				}
			}
			
		}
		#endregion
		
		#region Protected methods

		#region Parse XML Document
		/// <summary>
		/// Values are written straight into static fields of ProfileManager, Mana and GameManager.
		/// TryParse stores 0 on failure, so &lt;time&gt;abc&lt;/time&gt; sets GAME_TIME to 0.
		/// </summary>
		protected static void ParseSettings(XmlNode settingsNode)
		{
			foreach (XmlNode node in settingsNode.ChildNodes)
			{
				string key	= node.Name.ToLower();
				string val	= node.InnerText;
				switch (key)
				{
					case "deck":
						int.TryParse( val, out ProfileManager.MAX_CARDS_IN_DECK );
						break;
					case "hand":
						int.TryParse( val, out ProfileManager.MAX_CARDS_IN_HAND );
						break;
					case "time":
						int.TryParse( val, out ProfileManager.GAME_TIME );
						break;
					case "maxmana":
						float.TryParse( val, NumberStyles.Float, CultureInfo.InvariantCulture, out Mana.Max );
						break;
					case "manarate":
						float.TryParse( val, NumberStyles.Float, CultureInfo.InvariantCulture, out Mana.Rate );
						break;
					case "startmana":
						float.TryParse( val, NumberStyles.Float, CultureInfo.InvariantCulture, out Mana.StartValue );
						break;
					case "gamespeed":
						float.TryParse( val, NumberStyles.Float, CultureInfo.InvariantCulture, out GameManager.gameSpeed );
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Attributes are applied before child elements, so a name child overrides a name
		/// attribute. castable and flying become true only for "true" in any letter case; any other
		/// value sets them false.
		/// </summary>
		protected static void ParseSpellData(XmlNode spellInfo, ref SpellData spell)
		{
			// Load attributes
			foreach (XmlAttribute attr in spellInfo.Attributes)
			{
				switch (attr.Name.ToLower())
				{
					case "castable":
						spell.isCastable	= (string.Compare(attr.Value, "true", true) == 0);
						break;
					case "flying":
						spell.isFlying		= (string.Compare(attr.Value, "true", true) == 0);
						break;
					case "name":
						spell.name			= attr.Value;
						break;
					default:
						break;
				}
			}

			// Load childnodes
			float tempF					= 0.0f;
			int tempI					= -1;
			bool firstValidTarget		= true;
			bool firstCastZone			= true;
			foreach (XmlNode node in spellInfo.ChildNodes)
			{
				string key	= node.Name.ToLower();
				string val	= node.InnerText;
				switch (key)
				{
					case "name":
						spell.name			= val;
						break;
					// id, size and movespdscale are assigned only when parsing succeeds and
					// otherwise keep the inherited value, while the other numeric fields receive 0
					// from a failed TryParse.
					case "id":
						if (int.TryParse(val, out tempI))
						{
							spell.id			= tempI;
						}
						break;
					case "size":
						if (float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out tempF))
						{
							spell.Size			= tempF;
						}
						break;
					case "cost":
						int.TryParse(val, out spell.cost);
						break;
					case "dmg":
						// dmg and def also accept the word "all" through TryParseAllInt.
						TryParseAllInt(val, out spell.dmg);
						break;
					case "atkspd":
						float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out spell.atkspd);
						break;
					case "hp":
						int.TryParse(val, out spell.hp);
						break;
					case "movespd":
						float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out spell.movespd);
						break;
					case "atkrng":
						float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out spell.atkrng);
						break;
					case "def":
						TryParseAllInt(val, out spell.def);
						break;
					case "castrng":
						float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out spell.castrng);
						break;
					case "evasion":
						float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out spell.evasion);
						break;
					case "group":
						int.TryParse(val, out spell.group);
						break;
					case "movespdscale":
						if (float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out tempF))
						{
							spell.MovespdScale	= tempF;
						}
						break;
					case "projectile":
						Projectiles.TryGetTypeFromString(val, out spell.projectile);
						break;
					case "action":
						ParseAction(node, ref spell);
						break;
					case "ability":
						ParseAbility(node, ref spell);
						break;
					case "target":
						// The first target element of a spell clears the target masks inherited
						// from the defaults; later target elements add to what this spell has
						// built so far, and castzone elements follow the same rule.
						ParseTarget(node, ref spell, firstValidTarget);
						firstValidTarget = false;
						break;
					case "castzone":
						ParseCastZone(node, ref spell, firstCastZone);
						firstCastZone = false;
						break;
					// Comment nodes report their name as "#comment" and are skipped like any
					// unknown element.
					case "#comment":
						break;
					default:
						break;
				}
			}
		}
		
		#region Parse actions
		/// <summary>
		/// The element's text names the action type. The group attribute sets the grouping, and
		/// every other attribute is read as a numeric parameter. The result is stored under its
		/// type, so a second action element of the same type replaces the first.
		/// </summary>
		protected static void ParseAction(XmlNode node, ref SpellData spellData)
		{
			Data data	= new Data();
			data.type	= Action.Action.StringToType(node.InnerText);
			
			foreach (XmlAttribute attr in node.Attributes)
			{
				switch (attr.Name.ToLower())
				{
					case "group":
						ParseGroupAttribute(attr, ref data, spellData);
						break;
					default:
						ParseActionParameter(attr, ref data);
						break;
				}
			}

			spellData.Actions[data.type] = data;
		}

		/// <summary>
		/// The rank is the number of actions already in the spell that share this group, counted
		/// before this one is stored: with two group 1 actions present, a third gets groupRank 2. A
		/// group value that does not parse becomes group 0.
		/// </summary>
		protected static void ParseGroupAttribute(XmlAttribute attribute, ref Data data, SpellData spellData)
		{
			int groupValue	= 0;
			// Retrieve the value of the group attribute in the XML document
			if (!int.TryParse(attribute.Value, out groupValue))
			{
				// If we fail to parse the integer, revert to zero
				groupValue	= 0;
			}
			data.group	= groupValue;

			// Crude way to do this, but it works so far!
			int rank	= 0;
			foreach(KeyValuePair<Action.Type, Action.Data> actionData in spellData.Actions)
			{
				if (actionData.Value.group == data.group)
				{
					rank++;
				}
			}
			data.groupRank = rank;
		}

		/// <summary>
		/// Attribute names that StringToParameter maps to None are dropped; values that do not
		/// parse are stored as 0.
		/// </summary>
		protected static void ParseActionParameter(XmlAttribute attribute, ref Data data)
		{
			float parameterValue	= 0;
			// Retrieve the value of the parameter attribute in the XML document
			if (!float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out parameterValue))
			{
				// If we fail to parse the float, revert to zero
				parameterValue	= 0;
			}

			Action.Parameter parameter	= Action.Action.StringToParameter(attribute.Name);
			if (parameter != Action.Parameter.None)
			{
				data.parameters[parameter] = parameterValue;
			}
		}
		
		/// <summary>
		/// The spell's existing entry for the ability type is reused or created, so repeated
		/// ability elements of one type merge into a single Information. Trigger attributes set
		/// trigger flags and all other attributes become named float parameters. info is written
		/// back at the end so the dictionary holds the updated value.
		/// </summary>
		protected static void ParseAbility(XmlNode node, ref SpellData spelldata)
		{
			Ability.Type ability	= Ability.AbilityUtils.StringToType(node.InnerText);
			
			if (!spelldata.Abilities.ContainsKey(ability))
			{
				spelldata.Abilities.Add(ability, new Ability.Information());
			}

			Ability.Information info	= spelldata.Abilities[ability];
			foreach (XmlAttribute attr in node.Attributes)
			{
				switch (attr.Name.ToLower())
				{
					case "onnewunit":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnNewUnit);
						break;
					case "onspawn":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnSpawn);
						break;
					case "ondeath":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnDeath);
						break;
					case "ontrigger":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnTrigger);
						break;
					case "ondamage":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnDamage);
						break;
					case "onkill":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnKill);
						break;
					case "onhit":
						AddTriggerFlag(ref info, attr.Value, TriggerType.OnHit);
						break;
					default:
						ParseAbilityParameter(attr, spelldata.Abilities[ability]);
						break;
				}
			}
			
			spelldata.Abilities[ability] = info;
		}

		/// <summary>
		/// Each trigger attribute that is present stores its key: ondeath="Undo" stores true, and
		/// ondeath="yes" stores false.
		/// </summary>
		protected static void AddTriggerFlag(ref Ability.Information information, string attributeValue, TriggerType trigger)
		{
			//Ghetto way of parsing an XML attribute into a bool value. Valid values: Undo or False. Anything else is interpreted as just look for the trigger
			//This value has to be true to be added to the triggers list. False means only trigger if we are NOT performing action. True if trigger always
			bool triggerValue = false;

			if (string.Compare(attributeValue, "undo", true) == 0 ||
			    string.Compare(attributeValue, "false", true) == 0)
			{
				triggerValue = true;
			}
			
			information.triggers[trigger] = triggerValue;}

		/// <summary>
		/// The parameter key is the attribute name exactly as written, not lowercased.
		/// </summary>
		protected static void ParseAbilityParameter(XmlAttribute attribute, Ability.Information info)
		{
			float val		= 0.0f;
			if (!float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
			{
				val			= 0;
			}
			
			info.parameters[attribute.Name] = val;
		}
		#endregion
		
		/// <summary>
		/// The id attribute, with its name matched ignoring case, chooses which target mask is
		/// edited; it defaults to 0, and the first id that parses ends the search. Tokens are
		/// applied in order to that id's existing mask or to an empty one, e.g.
		/// "creature|!summoner" leaves only Minion set.
		/// </summary>
		protected static void ParseTarget(XmlNode node, ref SpellData spelldata, bool firstValidTarget)
		{
			if (firstValidTarget)
			{
				spelldata.ValidTargets.Clear();
			}
			
			int id = 0;
			foreach (XmlAttribute attr in node.Attributes)
			{
				if (string.Compare(attr.Name, "id", true) == 0)
				{
					if (int.TryParse(attr.Value, out id))
					{
						break;
					}
				}
			}
			
			FlagEnumContainer<ValidTarget> targets = null;
			if (!spelldata.ValidTargets.TryGetValue(id, out targets))
			{
				// Create a new mask with no targets to be hit without specifically
				// setting these targets
				targets = new FlagEnumContainer<ValidTarget>();
			}
			
			char[] sep	= new char[] { Separator };
			List<string> vals = new List<string>(node.InnerText.Split(sep));
			
			foreach (string val in vals)
			{
				ApplyTargetString(val, ref targets);
			}
			
			spelldata.ValidTargets[id] = targets;
		}

		/// <summary>
		/// The '!' is stripped before lowercasing, so "!Minion" removes Minion. Tokens are not
		/// trimmed, so " minion" matches nothing and is ignored, as is any unknown name; "creature"
		/// sets or clears both Minion and Summoner.
		/// </summary>
		protected static void ApplyTargetString(string targetString, ref FlagEnumContainer<ValidTarget> validTargets)
		{
			//Make sure there is non-zero lenght data in the targetString
			if (string.IsNullOrEmpty(targetString))
			{
				return;
			}

			//Default our bool to true
			bool addative = true;
			
			//Check if this is a subtractive target string
			if (targetString[0] == Negator)
			{
				//Negate our addative method
				addative = false;

				//Cut out the first character to be ignored
				targetString = targetString.Substring(1);
			}

			//Force to lower
			targetString = targetString.ToLower();

			switch (targetString)
			{
				case "all":
					validTargets.SetAllFlags();
					break;
				case "minion":
					SetTarget(ValidTarget.Minion, ref validTargets, addative);
					break;
				case "summoner":
					SetTarget(ValidTarget.Summoner, ref validTargets, addative);
					break;
				case "ground":
					SetTarget(ValidTarget.Ground, ref validTargets, addative);
					break;
				case "damaged":
					SetTarget(ValidTarget.Damaged, ref validTargets, addative);
					break;
				case "friendly":
					SetTarget(ValidTarget.Friendly, ref validTargets, addative);
					break;
				case "hostile":
					SetTarget(ValidTarget.Hostile, ref validTargets, addative);
					break;
				case "creature":
					SetTarget(ValidTarget.Minion, ref validTargets, addative);
					SetTarget(ValidTarget.Summoner, ref validTargets, addative);
					break;
				case "ignorelos":
					SetTarget(ValidTarget.IgnoreLOS, ref validTargets, addative);
					break;
				case "stealth":
					SetTarget(ValidTarget.Stealth, ref validTargets, addative);
					break;
				default:
					break;
			}
		}

		protected static void SetTarget(ValidTarget target, ref FlagEnumContainer<ValidTarget> validTargets, bool addative)
		{
			if (addative)
			{
				validTargets.SetFlag(target);
			}
			else
			{
				validTargets.UnsetFlag(target);
			}
		}

		/// <summary>
		/// Unlike targets, each spell has a single zone mask. Each token is converted through
		/// ZoneManager and added or removed, and the result is written back because SetZone assigns
		/// a new container.
		/// </summary>
		protected static void ParseCastZone(XmlNode node, ref SpellData spelldata, bool firstCastZone)
		{
			if (firstCastZone)
			{
				spelldata.CastZones.Clear();
			}

			FlagEnumContainer<ZoneManager.Zone> validZones = spelldata.CastZones;
			
			char[] sep	= new char[] { Separator };
			List<string> vals = new List<string>(node.InnerText.Split(sep));
			
			foreach (string val in vals)
			{
				ApplyZoneString(val, ref validZones);
			}
			
			spelldata.CastZones = validZones;
		}

		/// <summary>
		/// The '!' and lowercasing work as for target tokens, but the name goes through
		/// ZoneManager's relative-to-absolute conversion and lookup instead of a fixed switch.
		/// </summary>
		protected static void ApplyZoneString(string zoneString, ref FlagEnumContainer<ZoneManager.Zone> castZones)
		{
			//Make sure there is non-zero lenght data in the targetString
			if (string.IsNullOrEmpty(zoneString))
			{
				return;
			}

			//Default our bool to true
			bool addative = true;

			//Check if this is a subtractive target string
			if (zoneString[0] == Negator)
			{
				//Negate our addative method
				addative = false;
				
				// Cut out the first character to be ignored
				zoneString = zoneString.Substring(1);
			}

			//Force to lower
			zoneString = zoneString.ToLower();

			SetZone(ZoneManager.StringToZone(ZoneManager.RelativeToAbsoluteString(zoneString)), ref castZones, addative);
		}

		/// <summary>
		/// The container's + and - operators build the result, and it is reassigned through ref so
		/// the caller sees the new container.
		/// </summary>
		protected static void SetZone(FlagEnumContainer<ZoneManager.Zone> zone, ref FlagEnumContainer<ZoneManager.Zone> castZones, bool addative)
		{
			if (addative)
			{
				castZones = castZones + zone;
			}
			else
			{
				castZones = castZones - zone;
			}
		}
		
		/// <summary>
		/// Only the exact lowercase text "all" maps to SpellData.all. Otherwise int.TryParse leaves
		/// 0 and returns false on bad text, and callers ignore that result, so bad text becomes 0.
		/// </summary>
		protected static bool TryParseAllInt(string text, out int value)
		{
			bool result		= false;
			value			= 0;
			if (text == "all")
			{
				value = SpellData.all;
				result = true;
			}
			else if(int.TryParse(text, out value))
			{
				result = true;
			}
			
			return result;
		}
		
		// Loads default data to be used on all spells
		protected static SpellData GetDefaultData( )
		{
			// This data is used only when the document has no default element; a spell's first
			// target or castzone element replaces, rather than merges with, the masks set here.
			SpellData spell					= new SpellData();

			spell.isMinion					= true;
			spell.isCastable				= true;
			spell.isFlying					= false;

			spell.name						= "NO_NAME";
			spell.id						= -1;
			
			spell.cost						= 0;
			spell.dmg						= 0;
			spell.atkspd					= 0.0f;
			spell.hp						= 0;
			spell.movespd					= 0.0f;
			spell.atkrng					= 0.0f;
			spell.def						= 0;
			spell.castrng					= 0.0f;
			spell.evasion					= 0.0f;
			spell.group						= 1;

			// Mask 0 is the one ParseTarget edits when a target element has no id attribute.
			spell.ValidTargets.Add( 0, new FlagEnumContainer<ValidTarget>() { ValidTarget.Hostile, ValidTarget.Minion , ValidTarget.Summoner });
			spell.CastZones					= new FlagEnumContainer<ZoneManager.Zone>() { ZoneManager.Zone.East_Area, ZoneManager.Zone.Mid_NorthEast, ZoneManager.Zone.Mid_SouthEast };
			
			return spell;
		}
		#endregion

		#endregion

	}
}
