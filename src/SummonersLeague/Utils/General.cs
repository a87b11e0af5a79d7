/*
 * Small static helpers: null-safe component look-ups, an edge-to-edge range test for two units,
 * text centring, a bit test, a wait factory, cached animator and shader ids, and the named spell
 * ids. Each look-up writes into its ref argument and returns whether that ends non-null;
 * GetHandleToComponent and the two-type GetComponent both pass through the GameObject overload.
 */
using System;
using UnityEngine;

namespace SummonersLeague.Utils
{
    /// <summary>
    /// Null-safe look-ups that answer whether they found what they looked for.
    /// </summary>
    public static class General
    {
        public static bool GetComponent<T>(ref T component, GameObject go) where T : Component
        {
            // When go is null the ref keeps its old value, so a component that was already set
            // still gives true.
            if (go != null) component = go.GetComponent<T>();
            return component != null;
        }

        public static bool GetComponent<T, TSrc>(ref T component, TSrc source) where T : Component where TSrc : Component
        {
            return GetComponent(ref component, source != null ? source.gameObject : null);
        }

        public static bool GetComponentInChildren<T>(ref T component, GameObject go, bool includeInactive = false) where T : Component
        {
            if (go != null) component = go.GetComponentInChildren<T>(includeInactive);
            return component != null;
        }

        /// <summary>
        /// Finds the active object of that name first, then its component.
        /// </summary>
        public static bool GetHandleToComponent<T>(ref T component, string objectName) where T : Component
        {
            // If no active object has that name, Find gives null and the result rests on the
            // component passed in.
            return GetComponent(ref component, GameObject.Find(objectName));
        }

        /// <summary>
        /// Measured on the ground from edge to edge: the distance between the two units less both
        /// collider radii.
        /// </summary>
        public static bool InRange(Spell spell, Spell target, float range)
        {
            if (spell == null || target == null) return false;
            // The centre distance allowed is range plus both radii: range 2 with radii 0.5 and 1
            // allows 3.5.
            return PlayerNetwork.InRange(spell.transform.position, target.transform.position, range + spell.Collider.radius + target.Collider.radius);
        }

        /// <summary>
        /// Centres the text in a line of the given width filled with the character.
        /// </summary>
        public static string PadWithCharacter(string text, char character, int width)
        {
            // Text "ab" at width 7 gets (7-2)/2 = 2 on the left and 3 on the right, so an odd
            // remainder goes right; text longer than width comes back unchanged.
            return text.PadLeft(text.Length + Math.Max(0, (width - text.Length) / 2), character).PadRight(width, character);
        }
    }

    public static class BitHelper
    {
        public static bool IsBitSet(int value, int bit)
        {
            // Bits count from 0: value 5 with bit 2 gives 5 & 4 = 4, true. C# keeps only the low
            // five bits of the shift count, so bit 32 tests bit 0.
            return (value & (1 << bit)) != 0;
        }
    }

    public static class Yielder
    {
        public static WaitForSeconds WaitForSeconds(float seconds)
        {
            return new WaitForSeconds(seconds);
        }
    }

    public static class Hashes
    {
        public static readonly int Attack = Animator.StringToHash("Attack");
        public static readonly int MeleeAttack = Animator.StringToHash("MeleeAttack");
        public static readonly int StopAttack = Animator.StringToHash("StopAttack");
        public static readonly int Unroot = Animator.StringToHash("Unroot");
        public static readonly int CycleOffset = Animator.StringToHash("CycleOffset");
        public static readonly int Speed = Animator.StringToHash("Speed");
        public static readonly int Death = Animator.StringToHash("Death");
        public static readonly int AtkSpd = Animator.StringToHash("AtkSpd");
        public static readonly int GrowCard = Animator.StringToHash("GrowCard");

        public static readonly int _TintColor = Shader.PropertyToID("_TintColor");
        public static readonly int _Desaturation = Shader.PropertyToID("_Desaturation");
        public static readonly int _Color = Shader.PropertyToID("_Color");
        public static readonly int _ColorMap = Shader.PropertyToID("_ColorMap");
    }

    public static class SpellUtil
    {
        /// <summary>
        /// The spell ids the code names.
        /// </summary>
        public enum ID
        {
            /// <summary>
            /// UnitManager.IsSummoner compares a spell's data id with this 0.
            /// </summary>
            Summoner = 0,
            SuperboostMinions = 103,
            FireballMinions = 104,
            Boost = 105,
            FrostbiteMinions = 107,
            Earthshake = 108,
            Disintegration = 109,
        }
    }
}
