/*
 * Reads a game-data XML document into the menu's map structures: tutorial texts grouped by
 * tutorial level, one MapData per map point, opponent records, and bot weight sets that are
 * registered directly with ClassicBot. ParseMapXML is the only public entry. It finds each element
 * kind anywhere in the document by tag name and hands it to a private helper, which walks its
 * children by element or attribute name and ignores names it does not know. Results are appended
 * to the caller's collections without clearing them, so parsing two documents into the same lists
 * keeps the entries of both.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using SummonersLeague.Bot;
using SummonersLeague.Onboarding.Tutorial;

namespace SummonersLeague.Menu
{
	public class MapParser
	{
		/// <summary>
		/// This is an exact two-character delimiter for ParseIntList: a comma with no following
		/// space does not split, so "1,2" stays one token, fails int.TryParse and is dropped.
		/// </summary>
		private static string[] separators = { ", " }; 
		
		/// <summary>
		/// GetElementsByTagName finds elements at any nesting depth, so each pass below sees every
		/// matching element in document order, wherever it sits.
		/// </summary>
		public static void ParseMapXML( XmlDocument xmlDoc, ref List<Map.MapData> mapDataList, 
		                               ref Dictionary<TutorialManager.TutorialLevel, List<string>> tutorialTexts, ref List<Map.OpponentData> opponentList )
		{
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName( "tutorial" );
			
			foreach ( XmlNode node in nodeList )
			{
				ParseTutorialTexts( node, ref tutorialTexts );
			}
			
			nodeList = xmlDoc.GetElementsByTagName( "map_point" );
			
			foreach ( XmlNode node in nodeList )
			{
				mapDataList.Add( ParseMapData( node ) );
			}

			nodeList = xmlDoc.GetElementsByTagName( "opponents" );

			foreach ( XmlNode node in nodeList )
			{
				// Each child node of an opponents element becomes one OpponentData, whatever its
				// name.
				foreach ( XmlNode opponentNode in node.ChildNodes )
				{
					opponentList.Add( ParseOpponentData( opponentNode ) );
				}
			}

			nodeList = xmlDoc.GetElementsByTagName( "botweights" );

			foreach ( XmlNode node in nodeList )
			{
				foreach ( XmlNode botWeightNode in node )
				{	
					int weightsID;
					ClassicBot.UnitValueWeights weights = ParseBotWeights( botWeightNode, out weightsID );

					// ParseBotWeights returns -1 when there is no id element, and int.TryParse
					// leaves 0 when the id text is not a number, so both cases are skipped here;
					// only positive ids are registered.
					if ( weightsID > 0 )
					{
						ClassicBot.AddWeights( weights, weightsID );
					}
				}
			}
		}

		private static Map.MapData ParseMapData( XmlNode mapDataNode )
		{
			// These defaults hold for anything the map point omits: rewards is an empty list
			// rather than null, and the bot is active unless an active element says "false".
			Map.MapData data = new Map.MapData();
			data.rewards = new List<int>();
			data.botSettings = new MatchSetup.BotSettings();
			data.botSettings.active = true;

			foreach( XmlNode childNode in mapDataNode )
			{
				switch (childNode.Name)
				{
					case "title":
						data.title = childNode.InnerText;
						break;
					case "active":
						data.botSettings.active = ParseActiveString(childNode.InnerText);
						break; 
					case "startmana":
						// On a failed parse TryParse writes 0 into the out field, so malformed
						// text sets the value to 0 instead of leaving it unchanged; the invariant
						// culture makes "1.5" parse the same under any system locale.
						float.TryParse( childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out data.botSettings.startMana );						
						break; 
					case "manarate":
						float.TryParse( childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out data.botSettings.manaRate );						
						break; 
					case "opponent_health":
						int.TryParse( childNode.InnerText, out data.botSettings.health );						
						break; 
					case "opponent":
						int.TryParse( childNode.InnerText, out data.botSettings.opponentID );						
						break; 
					case "deck":
						data.botSettings.Deck = ParseIntList(childNode.InnerText);
						break; 					
					case "rewards":
						data.rewards = ParseIntList(childNode.InnerText);
						break;
					case "arena":
						data.arenaType = ParseArenaType(childNode.InnerText);
						break;
					case "bot_type":
						// The bot type comes from the element's text and an optional weights
						// attribute, and both are written into botSettings through the ref.
						ParseBotType(childNode, ref data.botSettings);
						break;
					default:
						break;
				}
			}
			
			return( data );
		}
		
		/// <summary>
		/// The text is split on ", " with empty entries removed, and only tokens that int.TryParse
		/// accepts are kept: "3, 5, x, 7" gives [3, 5, 7], and an empty string gives an empty list.
		/// </summary>
		private static List<int>ParseIntList( string listText )
		{
			List<int> result = new List<int>();
			string[] stringNumbers = listText.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
			int value;
			
			foreach( string number in stringNumbers )
			{
				if ( int.TryParse( number, out value ) )
				{
					result.Add( value );
				}
			}
			
			return( result );
		}

		/// <summary>
		/// The lowercase names are matched exactly. For other text, Enum.Parse tries a member name
		/// ignoring case and also accepts numeric text; any exception, including one for empty
		/// text, falls back to Classic.
		/// </summary>
		private static Bot.Type ParseBotType(string botTypeText)
		{
			Bot.Type result = Bot.Type.Classic;

			switch (botTypeText)
			{
				case "tutorial":
					result = Bot.Type.Tutorial;
					break;
				case "classic":
					result = Bot.Type.Classic;
					break;
				case "random":
					result = Bot.Type.Random;
					break;
				default:
					//Try to parse it as it was a value of the bot type enum
					try
					{
						result = (Bot.Type)System.Enum.Parse(typeof(Bot.Type), botTypeText, true);
					}
					catch
					{
						//OTHERWISE set to classic bot!
						result = Bot.Type.Classic;
					}
					break;
			}

			return result;
		}

		/// <summary>
		/// A weights attribute that is not a number stores 0 in botWeightsID.
		/// </summary>
		private static void ParseBotType(XmlNode botTypeNode, ref MatchSetup.BotSettings botSettings)
		{
			foreach (XmlAttribute attribute in botTypeNode.Attributes)
			{
				switch (attribute.Name)
				{
					case "weights":
						int.TryParse( attribute.InnerText, out botSettings.botWeightsID );
						break;
					default:
						break;
				}
			}

			botSettings.botType = ParseBotType(botTypeNode.InnerText);
		}

		/// <summary>
		/// The match is case-sensitive: only "snow" selects the snow arena, so "Snow" or any
		/// unknown name gives the classic arena.
		/// </summary>
		private static ArenaHelper.ArenaType ParseArenaType(string arenaTypeText)
		{
			ArenaHelper.ArenaType result = ArenaHelper.ArenaType.ClassicArena;

			switch (arenaTypeText)
			{
				case "snow":
					result = ArenaHelper.ArenaType.SnowArena;
					break;
				case "classic":
				default:
					result = ArenaHelper.ArenaType.ClassicArena;
					break;
			}

			return result;
		}

		/// <summary>
		/// Only the exact lowercase text "false" disables the bot; empty text, "False" or anything
		/// else keeps it active.
		/// </summary>
		private static bool ParseActiveString(string activeString)
		{
			bool result = true;

			switch (activeString)
			{
				case "false":
					result = false;
					break;
				case "true":
				default:
					result = true;
					break;
			}

			return result;
		}

		/// <summary>
		/// Only tutorial_text children are handled; other children of a tutorial element are
		/// ignored.
		/// </summary>
		private static void ParseTutorialTexts(XmlNode xmlTutorialText, ref Dictionary<TutorialManager.TutorialLevel, List<string>> tutorialDataDictionary)
		{
			foreach (XmlNode node in xmlTutorialText.ChildNodes)
			{
				switch(node.Name)
				{
					case "tutorial_text":
						ParseTutorialTextNode(node, ref tutorialDataDictionary);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// The stage attribute picks the dictionary key, which defaults to DONE when the attribute
		/// is missing or unrecognised. Each text child is appended to that key's list, so several
		/// tutorial_text elements with the same stage add their lines in document order rather than
		/// replacing each other.
		/// </summary>
		private static void ParseTutorialTextNode(XmlNode xmlTutorialTextNode, ref Dictionary<TutorialManager.TutorialLevel, List<string>> tutorialDataDictionary)
		{
			TutorialManager.TutorialLevel level = TutorialManager.TutorialLevel.DONE;

			foreach (XmlAttribute attribute in xmlTutorialTextNode.Attributes)
			{
				switch (attribute.Name)
				{
					case "stage":
						level = StringToTutorialLevel(attribute.InnerText);
						break;
					default:
						break;
				}
			}

			foreach (XmlNode node in xmlTutorialTextNode.ChildNodes)
			{
				switch(node.Name)
				{
					case "text":
						List<string> tutorialDataList = tutorialDataDictionary.ContainsKey(level) ? tutorialDataDictionary[level] : new List<string>();
						ParseTutorialData(node, ref tutorialDataList);
						tutorialDataDictionary[level] = tutorialDataList;
						break;
					default:
						break;
				}
			}


		}

		private static void ParseTutorialData(XmlNode xmlTutorialData, ref List<string> tutorialDataList)
		{
			switch(xmlTutorialData.Name)
			{
				case "text":
					tutorialDataList.Add(xmlTutorialData.InnerText);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The mapping is case-sensitive, and "ingame" and "menu" are the only recognised stages.
		/// </summary>
		private static TutorialManager.TutorialLevel StringToTutorialLevel(string tutorialLevelString)
		{
			TutorialManager.TutorialLevel result = TutorialManager.TutorialLevel.DONE;

			switch(tutorialLevelString)
			{
				case "ingame":
					result = TutorialManager.TutorialLevel.DRAG_TUTORIAL;
					break;
				case "menu":
					result = TutorialManager.TutorialLevel.MENU_TUTORIAL;
					break;
				default:
					break;
			}

			return result;
		}

		/// <summary>
		/// Unrecognised child elements are ignored, and numeric fields whose text fails to parse
		/// become 0.
		/// </summary>
		private static Map.OpponentData ParseOpponentData(XmlNode xmlOpponentData)
		{
			Map.OpponentData oppoentData = new Map.OpponentData();

			foreach (XmlNode childNode in xmlOpponentData.ChildNodes)
			{
				switch (childNode.Name)
				{
					case "id":
						int.TryParse( childNode.InnerText, out oppoentData.id );
						break;
					case "name":
						oppoentData.name = childNode.InnerText;
						break;
					case "picture_id":
						int.TryParse( childNode.InnerText, out oppoentData.picture_id );
						break;
					case "texture_id":
						int.TryParse( childNode.InnerText, out oppoentData.texture_id );
						break;
					default:
						break;
				}
			}

			return oppoentData;
		}

		/// <summary>
		/// id starts at -1 so the caller can tell a weight set with no id element from a parsed
		/// one. Every weight is parsed as an invariant-culture float, and a malformed value becomes
		/// 0.
		/// </summary>
		private static ClassicBot.UnitValueWeights ParseBotWeights(XmlNode botWeightsNode, out int id)
		{
			ClassicBot.UnitValueWeights weights = new ClassicBot.UnitValueWeights();
			id = -1;

			foreach (XmlNode childNode in botWeightsNode)
			{
				switch (childNode.Name)
				{
					case "id":
						int.TryParse(childNode.InnerText, out id);
						break;
					case "attack_range":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.attackRange);
						break;
					case "attack_speed":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.attackSpeed);
						break;
					case "cost":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.cost);
						break;
					case "current_health":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.currentHealth);
						break;
					case "damage":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.damage);
						break;
					case "defence":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.defence);
						break;
					case "healer":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.healer);
						break;
					case "leadership":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.leadership);
						break;
					case "taunt":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.taunt);
						break;
					case "boost":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.boost);
						break;
					case "explode":
						float.TryParse(childNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out weights.explode);
						break;
					default:
						break;
				}
			}

			return weights;
		}
		
	}
}
