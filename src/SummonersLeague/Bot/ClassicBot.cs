/*
 * Scores each card in the bot's hand and casts the best card once it has stayed best across two
 * checks. CastSpellCheck first picks a candidate. On a later call, if mana exceeds the candidate's
 * cost and CalculateBestMove still returns it, the bot casts it; spawn, cast and failure callbacks
 * clear the choice. Each move is scored by changing the two teams' value and cost totals as the
 * move would, turning them into value-per-cost strength and comparing that with the current
 * strength. TriggerAbilitiesCheck separately decides at random whether friendly units fire Explode
 * or Unroot abilities.
 */
using UnityEngine;
using System.Collections.Generic;
using SummonersLeague.Action;

namespace SummonersLeague.Bot
{
    public class ClassicBot : BaseBot
    {
        /// <summary>
        /// Marks that no candidate is held. CalculateBestMove also returns it when every card in
        /// hand scores as invalid.
        /// </summary>
        private const int NoSpellChosen = -1;

        /// <summary>
        /// These IDs are compared with SpellData.id to choose special-case scoring. SummonerSpellID
        /// identifies summoner units in HandleExplosionAbility.
        /// </summary>
        private const int SummonerSpellID = 0;
        private const int SuperboostMinionsSpellID = 103;
        private const int FireballMinionsSpellID = 104;
        private const int BoostSpellID = 105;
        private const int FrostbiteMinionsSpellID = 107;
        private const int EarthshakeSpellID = 108;
        private const int DisintegrationSpellID = 109;

        /// <summary>
        /// Static, so weights added through AddWeights are shared by every ClassicBot. GetWeights
        /// looks them up on each call, so a later registration reaches existing bots whose
        /// weightsID matches.
        /// </summary>
        protected static Dictionary<int, UnitValueWeights> weightsDictionary = new Dictionary<int, UnitValueWeights>();
        /// <summary>
        /// Assigned only through WeightsID, so it holds either a registered key or 0.
        /// </summary>
        protected int weightsID;

        /// <summary>
        /// Holds the candidate between CastSpellCheck calls. MinionSpawned, SupportCasted and
        /// SupportFailed reset it, so the next check starts selection over.
        /// </summary>
        private int chosenSpell = NoSpellChosen;

        /// <summary>
        /// Holds default weights, chosen after some trials
        /// </summary>
        public struct UnitValueWeights
        {
            /// <summary>
            /// GetWeightedUnitValue multiplies cost, damage, attackSpeed, attackRange,
            /// currentHealth and defence by the matching SpellData stat. The other fields are flat
            /// bonuses, added when a unit has that type or ability.
            /// </summary>
            public float cost;
            public float damage;
            public float attackSpeed;
            public float attackRange;
            public float currentHealth;
            public float defence;
            public float leadership;
            public float taunt;
            public float healer;
            public float boost;
            public float explode;

        }

        /// <summary>
        /// GetWeights falls back to these when weightsID is not registered. The cost weight is
        /// negative, so each point of a unit's cost lowers its value by 1.5.
        /// </summary>
        protected UnitValueWeights defaultWeights = new UnitValueWeights()
        {
            attackRange = 1.3f,
            attackSpeed = 1.75f,
            cost = -1.5f,
            currentHealth = 1,
            damage = 2.5f,
            defence = 1.4f,
            healer = 1,
            leadership = 3,
            taunt = 3,
            boost = 4,
            explode = 1
        };

        /// <summary>
        /// These are passed by ref to GetAllUnits in TriggerAbilitiesCheck and then read by the
        /// ability handlers.
        /// </summary>
        private List<Spell> friendlyUnits = new List<Spell>();
        private List<Spell> enemyUnits = new List<Spell>();

        public ClassicBot(Opponent botOpponent) : base(botOpponent)
        {
        }

        public ClassicBot(Opponent botOpponent, int weightsID) : base(botOpponent)
        {
            this.WeightsID = weightsID;
        }

        /// <summary>
        /// Write-only. An ID not yet in weightsDictionary is stored as 0, so weights must be added
        /// before the bot receives the ID, or the ID is lost.
        /// </summary>
        public int WeightsID
        {
            set
            {
                if (weightsDictionary.ContainsKey(value))
                    weightsID = value;
                else
                    weightsID = 0;
            }
        }

        /// <summary>
        /// Overwrites any existing entry with the same id.
        /// </summary>
        public static void AddWeights(UnitValueWeights weights, int id)
        {
            weightsDictionary[id] = weights;
        }

        /// <summary>
        /// Returns defaultWeights when weightsID, including the fallback 0, has no entry.
        /// </summary>
        protected UnitValueWeights GetWeights()
        {
            if (weightsDictionary.ContainsKey(weightsID))
                return weightsDictionary[weightsID];
            else
                return defaultWeights;
        }


        /// <summary>
        /// The first call only picks a candidate. A later call recomputes the best move and casts
        /// only if the candidate is unchanged and current mana is strictly greater than its cost,
        /// so a cast always waits at least one check interval.
        /// </summary>
        public override void CastSpellCheck()
        {
            if (chosenSpell == NoSpellChosen)
                chosenSpell = CalculateBestMove();
            else
            {
                // While mana stays at or below the candidate's cost, the candidate is kept without
                // being recalculated.
                SpellData spellData = ProfileManager.Instance.xmlParser.GetSpells()[chosenSpell];

                //After delay: if same spell still decided as best => cast
                if (opponent.PlayerNetwork.manabar.CurMana > spellData.cost)
                {
                    int newChosenSpell = CalculateBestMove();
                    if (newChosenSpell == chosenSpell)
                    {
                        chosenSpell = newChosenSpell;
                        CastSpell(spellData);
                    }
                    else
                    {
                        // If the best move changed, the new one (possibly NoSpellChosen) becomes
                        // the candidate and must survive another check before it is cast.
                        chosenSpell = newChosenSpell;
                    }
                }
            }
        }

        /// <summary>
        /// Handles when a minion is spawned
        /// </summary>
        /// <param name="spellData"></param>
        protected override void MinionSpawned(SpellData spellData)
        {
            // Clears the candidate so the next CastSpellCheck starts a fresh two-step selection.
            chosenSpell = NoSpellChosen;
        }

        /// <summary>
        /// Handles when a support spell is casted
        /// </summary>
        /// <param name="spellData"></param>
        protected override void SupportCasted(SpellData spellData)
        {
            chosenSpell = NoSpellChosen;
        }

        /// <summary>
        /// Handles when a support spell has failed casting
        /// </summary>
        /// <param name="spellData"></param>
        protected override void SupportFailed(SpellData spellData)
        {
            chosenSpell = NoSpellChosen;
        }

        /// <summary>
        /// Checks if a target is a valid target according to certain conditions ex: enemy on same lane also have counter
        /// On minion spawn it will not choose to spawn a cheap minion if an enemy is there
        /// </summary>
        /// <param name="target"></param>
        /// <param name="cost"></param>
        /// <returns></returns>
        protected override bool IsEnemyUnit(Spell target, int cost, uint team)
        {
            // A unit whose cost is below the given cost is never treated as an enemy, whatever its
            // team.
            if (CalculateSpellValue(target) < cost)
                return false;

            return UnitManager.IsEnemyUnit(target, team);
        }

        /// <summary>
        /// Calculates how much a spawned unit is worth
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected int CalculateSpellValue(Spell spell)
        {
            // This value is just the unit's cost, not the weighted value used in move scoring.
            return spell.Data.cost;
        }

        /// <summary>
        /// Each side's strength is its total weighted value divided by its total cost. A card's
        /// gain is the strength difference after the move minus the current difference, and the
        /// card with the highest gain wins, even a negative one. For example, a current difference
        /// of 2 and a move that yields 3 gives a gain of 1.
        /// </summary>
        protected int CalculateBestMove()
        {
            int bestMove = NoSpellChosen;

            // GetTeamAsSpellData builds one SpellData per unit with hp set to the unit's current
            // health, so scoring sees damaged units at their real health.
            List<SpellData> myUnits = GetTeamAsSpellData(UnitManager.GetAllUnits<uint>(UnitManager.IsFriendlyUnit, opponent.PlayerNetwork.netId.Value));
            List<SpellData> opponentsUnits = GetTeamAsSpellData(UnitManager.GetAllUnits<uint>(UnitManager.IsEnemyUnit, opponent.PlayerNetwork.netId.Value));

            float myValue = 0;
            float myCost = 0;
            GetTeamValueAndCost(myUnits, out myValue, out myCost);

            float opponentsValue = 0;
            float opponentsCost = 0;
            GetTeamValueAndCost(opponentsUnits, out opponentsValue, out opponentsCost);

            Dictionary<int, SpellData> spells = ProfileManager.Instance.xmlParser.GetSpells();

            float teamScore = CalculateStrength(myValue, myCost);
            float opponentScore = CalculateStrength(opponentsValue, opponentsCost);
            float currentStrength = teamScore - opponentScore;

            // If every card returns float.MinValue and is skipped, bestMove stays NoSpellChosen.
            float bestMoveScore = float.MinValue;
            for (int i = 0; i < opponent.PlayerNetwork.deck.Hand.Count; i++)
            {
                SpellData tempSpell = spells[opponent.PlayerNetwork.deck.Hand[i]];

                float tempScore = CalculateMoveStrength(tempSpell, myUnits, opponentsUnits, myValue, myCost, opponentsValue, opponentsCost);

                //Invalid move, skip
                if (tempScore == float.MinValue)
                    continue;

                // Scales by 4^n for n copies already on the field: one copy divides a positive score
                // by 4 (multiplies a negative one), two by 16, discouraging stacking the same unit.
                float scale = ScaleMoveStrengthBasedOnAlreadyCastedSpells(myUnits, opponent.PlayerNetwork.deck.Hand[i]);
                // Dividing a positive score and multiplying a negative one both lower it. A score
                // of zero is unchanged.
                tempScore = tempScore < 0 ? tempScore * scale : tempScore / scale;

                // Every card is shifted by the same amount, so this does not change which card
                // wins.
                tempScore -= currentStrength;

                if (tempScore > bestMoveScore)
                {
                    bestMoveScore = tempScore;
                    bestMove = opponent.PlayerNetwork.deck.Hand[i];
                }
            }

            return bestMove;
        }

        /// <summary>
        /// Counts the units on the field whose id equals the card's id and returns 4 raised to that
        /// count. With no copies the result is 1, which leaves the score unchanged.
        /// </summary>
        protected float ScaleMoveStrengthBasedOnAlreadyCastedSpells(List<SpellData> myUnits, int move)
        {
            uint numberOfspellsAlreadyInTheTeam = 0;

            for (int i = 0; i < myUnits.Count; i++)
            {
                if (myUnits[i].id == move)
                    numberOfspellsAlreadyInTheTeam++;
            }

            return Mathf.Pow(4, numberOfspellsAlreadyInTheTeam);

        }

        protected List<SpellData> GetTeamAsSpellData(List<Spell> team)
        {
            List<SpellData> spells = new List<SpellData>();

            for (int i = 0; i < team.Count; i++)
            {
                SpellData spellDataClone = team[i].Data;
                spellDataClone.hp = team[i].Health.CurHealth;

                spells.Add(spellDataClone);
            }

            return spells;
        }

        /// <summary>
        /// The totals are value parameters, so the changes made for the move stay local. The method
        /// returns my strength minus the opponent's, or float.MinValue for a move that should not
        /// be played. Minions and friendly-target spells mostly add to my side; ground and
        /// enemy-target spells reduce the opponent's side.
        /// </summary>
        protected float CalculateMoveStrength(SpellData spellData, List<SpellData> myUnits, List<SpellData> opponentsUnits, float myValue, float myCost, float oppValue, float oppCost)
        {
            float moveStrength = float.MinValue;

            if (spellData.isMinion)
            {
                // A healer is rejected when the bot has no units, or when healers are at least as
                // many as non-healers. For example, 1 healer and 1 other unit blocks a second
                // healer.
                if (spellData == SummonersLeague.Action.Type.Healer)
                {
                    List<Spell> myAllUnits = UnitManager.GetAllUnits<uint>(UnitManager.IsFriendlyUnit, opponent.PlayerNetwork.netId.Value);
                    int nonHealerCount = 0;
                    int healerCount = 0;
                    for (int i = 0; i < myAllUnits.Count; i++)
                    {
                        if (myAllUnits[i].Data != SummonersLeague.Action.Type.Healer)
                            nonHealerCount++;
                        else
                            healerCount++;
                    }
                    if (myAllUnits.Count == 0 || healerCount >= nonHealerCount)
                        return float.MinValue;
                }

                // A minion adds its own weighted value and its cost to my side.
                myValue += GetUnitValue(spellData);
                myCost += spellData.cost;
            }
            else if (spellData == ValidTarget.Friendly)
            {
                // Scored as a blast around the bot's own summoner with radius atkrng. Every other
                // unit in range subtracts its value from its side, and enemies also lose their
                // cost; my side adds only the spell's cost. The move is invalid if the summoner is
                // missing.
                if (spellData.id == BoostSpellID)
                {
                    float explodeRange = spellData.atkrng;

                    Spell mySummoner = UnitManager.GetSummoner(opponent.PlayerNetwork.netId.Value);
                    if (mySummoner == null)
                        return float.MinValue;

                    List<Spell> inRange = UnitManager.GetAllInRange(mySummoner.transform.position, explodeRange);

                    myCost += spellData.cost;
                    for (int i = 0; i < inRange.Count; i++)
                    {
                        if (inRange[i] == mySummoner)
                            continue;

                        SpellData tempData = inRange[i].Data;

                        if (inRange[i].clientID == opponent.PlayerNetwork.netId.Value)
                        {
                            myValue -= GetUnitValue(tempData);

                        }
                        else
                        {
                            oppValue -= GetUnitValue(tempData);
                            oppCost -= tempData.cost;
                        }

                    }

                }
                else //minion speed up
                {

                    // Friendly-target spells other than boost need at least one friendly unit.
                    if (myUnits.Count == 0)
                        return float.MinValue;

                    // Picks the damaged unit whose hp rises most after subtracting the spell's
                    // dmg, capped at the base hp from the spell table. With dmg -5, a unit at 4 of
                    // 10 hp goes to 9, a gain of 5; a unit at 8 of 10 caps at 10, a gain of 2. The
                    // first unit wins.
                    if (spellData.id == SuperboostMinionsSpellID)
                    {
                        Dictionary<int, SpellData> spells = ProfileManager.Instance.xmlParser.GetSpells();
                        int bestTargetIndex = int.MinValue;
                        float bestTargetHealth = 0;
                        for (int i = 0; i < myUnits.Count; i++)
                        {
                            if (myUnits[i].hp < spells[myUnits[i].id].hp)
                            {
                                float tempDiffHealth = 0;

                                SpellData healedData = myUnits[i];

                                healedData.hp -= spellData.dmg; //use my attack damage for healing amount   
                                healedData.hp = Mathf.Min(healedData.hp, spells[healedData.id].hp);

                                tempDiffHealth = healedData.hp - myUnits[i].hp;

                                // bestTargetHealth starts at 0, so only a positive rise in hp can
                                // select a unit; otherwise the move is invalid.
                                if (tempDiffHealth > bestTargetHealth)
                                {
                                    bestTargetHealth = tempDiffHealth;
                                    bestTargetIndex = i;
                                }
                            }
                        }

                        //Nothing to heal
                        if (bestTargetIndex == int.MinValue)
                            return float.MinValue;

                        SpellData modifiedData = myUnits[bestTargetIndex];
                        modifiedData.hp -= spellData.dmg; //use my attack damage for healing amount
                        modifiedData.hp = Mathf.Min(spells[modifiedData.id].hp, modifiedData.hp);

                        // Only hp is assigned here, so the score reflects the health gained plus
                        // whatever the other fields of a new SpellData contribute.
                        SpellData healedAmount = new SpellData();
                        healedAmount.hp = modifiedData.hp - myUnits[bestTargetIndex].hp;

                        myValue += GetUnitValue(healedAmount);
                        myCost += healedAmount.cost;
                    }
                    else
                    {
                        // Other speed-up spells add their own weighted value and cost to my side.
                        myValue += GetUnitValue(spellData);
                        myCost += spellData.cost;
                    }
                }
            }
            else //assume it is ground
            {
                // Spells that are neither minions nor friendly-targeted need at least one enemy
                // unit.
                if (opponentsUnits.Count == 0)
                    return float.MinValue;


                //Handles lane support
                if (spellData == ValidTarget.Ground)
                {
                    switch (spellData.id)
                    {
                        case FireballMinionsSpellID:
                        case FrostbiteMinionsSpellID:
                            CalculateLaneSupportMoveValuesAndCosts(spellData, myUnits, opponentsUnits, ref myValue, ref myCost, ref oppValue, ref oppCost);
                            break;
                        case EarthshakeSpellID:
                            CalculateEarthshakeMoveValuesAndCosts(spellData, myUnits, opponentsUnits, ref myValue, ref myCost, ref oppValue, ref oppCost);
                            break;
                        // Unlisted ground spells take a 10000 penalty to my value, which makes
                        // their resulting strength strongly negative.
                        default:
                            myValue -= 10000;
                            break;
                    }
                }
                else
                {
                    // Targets the enemy with the highest weighted value and scores the spell as
                    // removing that unit's value and cost from the opponent's side.
                    int bestIndex = int.MinValue;
                    float bestTargetValue = float.MinValue;
                    for (int i = 0; i < opponentsUnits.Count; i++)
                    {
                        float tempValue = GetUnitValue(opponentsUnits[i]);
                        if (tempValue > bestTargetValue)
                        {
                            bestTargetValue = tempValue;
                            bestIndex = i;
                        }
                    }

                    //Nothing to attack
                    if (bestIndex == int.MinValue)
                        return float.MinValue;

                    // Compares half the target's hp, rounded up, with the health of
                    // opponent.PlayerNetwork.summoner, which is the bot's own summoner. A target
                    // at 7 hp gives 4, so the spell is skipped when that summoner has 4 or less.
                    if (spellData.id == DisintegrationSpellID)
                    {
                        //Don't cast it if damage would be > half of enemy summoner health, or if target already dead
                        if (Mathf.CeilToInt(opponentsUnits[bestIndex].hp / 2f) >= opponent.PlayerNetwork.summoner.Health.CurHealth || opponentsUnits[bestIndex].hp == 0)
                            return float.MinValue;
                    }

                    myCost += spellData.cost;
                    oppValue -= GetUnitValue(opponentsUnits[bestIndex]);
                    oppCost -= opponentsUnits[bestIndex].cost;
                }
            }

            // Strength is value per unit of cost, and the move's score is my strength minus the
            // opponent's after the changes above.
            float teamScore = CalculateStrength(myValue, myCost);
            float opponentScore = CalculateStrength(oppValue, oppCost);
            moveStrength = teamScore - opponentScore;

            return moveStrength;
        }

        /// <summary>
        /// Fireball and Frostbite are scored without a target. The opponent's total value is
        /// divided by 1.25 (50 becomes 40), and my cost rises by the spell's cost.
        /// </summary>
        protected void CalculateLaneSupportMoveValuesAndCosts(SpellData spellData, List<SpellData> myUnits, List<SpellData> opponentsUnits, ref float myValue, ref float myCost, ref float oppValue, ref float oppCost)
        {
            myCost += spellData.cost;
            oppValue /= 1.25f;
        }

        /// <summary>
        /// Removes the value and cost of each enemy unit whose effects equal Frozen. The units are
        /// queried from UnitManager, not taken from the opponentsUnits list.
        /// </summary>
        protected void CalculateEarthshakeMoveValuesAndCosts(SpellData spellData, List<SpellData> myUnits, List<SpellData> opponentsUnits, ref float myValue, ref float myCost, ref float oppValue, ref float oppCost)
        {
            myCost += spellData.cost;
            List<Spell> opponentUnits = UnitManager.GetAllUnits<uint>(UnitManager.IsEnemyUnit, opponent.PlayerNetwork.netId.Value);
            foreach (var unit in opponentUnits)
            {
                if (unit.effects == Spell.Effects.Frozen)
                {
                    oppValue -= GetUnitValue(unit.Data);
                    oppCost -= unit.Data.cost;
                }
            }
        }

        /// <summary>
        /// A null list gives zero value and zero cost.
        /// </summary>
        protected void GetTeamValueAndCost(List<SpellData> units, out float value, out float cost)
        {
            float valueTemp = 0;
            float costTemp = 0;
            if (units != null)
            {
                for (int i = 0; i < units.Count; i++)
                {
                    valueTemp += GetUnitValue(units[i]);
                    costTemp += units[i].cost;
                }
            }

            value = valueTemp;
            cost = costTemp;
        }

        /// <summary>
        /// Divides value by cost, using 1 when cost is zero or negative. Value 30 at cost 6 gives
        /// 5, and an empty team gives 0.
        /// </summary>
        protected float CalculateStrength(float value, float cost)
        {
            return value / (cost > 0 ? cost : 1);
        }

        protected float GetUnitValue(SpellData unit)
        {
            return GetWeightedUnitValue(unit);
        }

        /// <summary>
        /// Sums each stat times its weight, then adds a flat bonus for each matching type and
        /// ability. Leadership and taunt can each be added twice when a unit has both the type and
        /// the ability of that name.
        /// </summary>
        protected float GetWeightedUnitValue(SpellData unit)
        {
            float value = 0;
            UnitValueWeights weights = GetWeights();
            value += unit.dmg * weights.damage;
            value += unit.atkrng * weights.attackRange;
            value += unit.atkspd * weights.attackSpeed;
            value += unit.cost * weights.cost;
            value += unit.def * weights.defence;
            value += unit.hp * weights.currentHealth;

            if (unit == SummonersLeague.Action.Type.Leadership)
            {
                value += weights.leadership;
            }

            if (unit == SummonersLeague.Action.Type.Taunt)
            {

                value += weights.taunt;
            }
            if (unit == SummonersLeague.Action.Type.Healer)
            {

                value += weights.healer;
            }
            //ABILITIES
            if (unit == SummonersLeague.Ability.Type.Boost)
            {
                value += weights.boost;
            }

            if (unit == SummonersLeague.Ability.Type.Explode)
            {
                value += weights.explode;
            }
            if (unit == SummonersLeague.Ability.Type.Leadership)
            {
                value += weights.leadership;
            }

            if (unit == SummonersLeague.Ability.Type.Taunt)
            {
                value += weights.taunt;
            }


            return value;
        }


        /// <summary>
        /// Refreshes the friendly and enemy lists, summoners included, then runs a handler for each
        /// Explode or Unroot ability on a friendly unit. Other abilities are ignored.
        /// </summary>
        public override void TriggerAbilitiesCheck()
        {
            UnitManager.GetAllUnits<uint>(UnitManager.IsFriendlyUnitOrSummoner, opponent.PlayerNetwork.netId.Value, ref friendlyUnits);
            UnitManager.GetAllUnits<uint>(UnitManager.IsEnemyUnitOrSummoner, opponent.PlayerNetwork.netId.Value, ref enemyUnits);

            for (int i = 0; i < friendlyUnits.Count; i++)
            {
                foreach (var ability in friendlyUnits[i].Data.Abilities)
                {
                    switch (ability.Key)
                    {
                        case SummonersLeague.Ability.Type.Explode:
                            HandleExplosionAbility(friendlyUnits[i], ability.Value, enemyUnits, friendlyUnits);
                            break;
                        case SummonersLeague.Ability.Type.Unroot:
                            HandleUnrootAbility(friendlyUnits[i], ability.Value);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds an integer weight, then fires the ability when Random.Range(0, 2), which yields 0
        /// or 1, is below it. A weight of 1 gives a 50% chance, 2 or more always fires, and 0 or
        /// less never fires.
        /// </summary>
        protected void HandleExplosionAbility(Spell spell, Ability.Information abilityInfo, List<Spell> enemyUnits, List<Spell> friendlyUnits)
        {
            int weight = 0;
            float valueInRadius = 0;
            float tempRange = 0;
            bool enemyInRadius = false;
            
            // When tempRange is not positive, no range checks run, enemyInRadius stays false and
            // weight stays 0, so the ability is not triggered.
            abilityInfo.parameters.TryGetValue("Range", out tempRange);

            if (tempRange > 0)
            {
                //Enemies
                for (int i = 0; i < enemyUnits.Count; i++)
                {
                    if ((enemyUnits[i].transform.position - spell.transform.position).magnitude < tempRange)
                    {
                        enemyInRadius = true;
                        valueInRadius += enemyUnits[i].Data.cost;

                        if (enemyUnits[i].Data.id == SummonerSpellID)
                        {
                            weight++;
                        }
                    }
                }

                //Friendlies
                for (int i = 0; i < friendlyUnits.Count; i++)
                {
                    // The exploding unit is skipped so its own cost does not count against it.
                    if (friendlyUnits[i] == spell)
                        continue;

                    if ((friendlyUnits[i].transform.position - spell.transform.position).magnitude < tempRange)
                    {
                        valueInRadius -= friendlyUnits[i].Data.cost;

                        if (friendlyUnits[i].Data.id == SummonerSpellID) //HARD PUNISH! PREVENT BLOWING UP SUMMONERS!
                        {
                            weight -= 10;
                        }
                    }
                }


                // Enemy cost minus friendly cost in the radius must exceed the exploding unit's
                // own cost. Enemies costing 3 and 4 minus a friendly costing 2 gives 5, which
                // beats a unit costing 4.
                if (valueInRadius > spell.Data.cost)
                {
                    weight++;
                }
            }

            // Adds one more point when an enemy is near and the unit's health is at or below 40%.
            if (enemyInRadius && spell.Health.CurHealthPercentage <= 0.4f) //Low HP, low chance
            {
                weight ++;
            }


            int answer = Random.Range(0, 2); //2 indicates the boundaries for true, exclusive. 2 is not included
            if (answer < weight)
            {
                spell.abilityHandler.Trigger();
            }
        }

        /// <summary>
        /// The trigger chance is one minus timePercent. With StartTimeMin 5 and Ticks 60,
        /// timePercent is 60/300 = 0.2, so it fires about 80% of the time; at 1 or above it never
        /// fires.
        /// </summary>
        protected void HandleUnrootAbility(Spell spell, Ability.Information abilityInfo)
        {
            float timePercent = (float)GameManager.Instance.matchClock.Ticks / ((float)GameManager.Instance.matchClock.StartTimeMin * 60);

            if (Random.Range(0.0f, 1.0f) > timePercent)
            {
                spell.abilityHandler.Trigger();
            }
        }

    }
}
