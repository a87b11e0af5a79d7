using System;
using System.Collections.Generic;

namespace SummonersLeague
{
    // Represents a status update that can be sent from things like items, buffs/debuffs, or 
    // other spells to modify how a spell/ability works.
    // An important feature is that buff handlers must track modifications, so that
    // if and when they are removed from some spellData or other object, the appropriate modification
    // can be removed.
    public class SpellDataHandler
    {
        private SpellData sData;
        private SpellData aggregate;
        private bool dirty = true;
        protected List<Modifier> modifiers = new();
        
        public delegate void AddActionDelegate(Action.Data action);
        public delegate void RemoveActionDelegate(Action.Data action);
        public delegate void RemoveModifier(UnityEngine.GameObject spell = null);
        public delegate void OnSpellDataModified();
        
        public SpellDataHandler(AddActionDelegate addAct, RemoveActionDelegate remAct,
            OnSpellDataModified sdataModified)
        {
            addAction = addAct; removeAction = remAct;
            // AddModifier and RemoveMod invoke this event without a null check, so sdataModified
            // must not be null.
            spellDataModified += sdataModified;
        }
        
        // Handles adding/removing actions, with a pair of delegates
        private event AddActionDelegate addAction;
        private event RemoveActionDelegate removeAction;
        
        // Along with the delegates for triggering actions, 
        // requires a delegate to update which should trigger modifications to its caller's
        // SpellData value (this can re-add actions, etc)
        private event OnSpellDataModified spellDataModified;

        public SpellData SData
        {
            get
            {
                // The aggregate is rebuilt lazily; every path that changes sData or the modifier
                // list must set dirty, or readers get stale data.
                if(dirty)
                {
                    aggregate = GetAggregate();
                    dirty = false;
                }
                return aggregate;
            }
            set
            {
                sData = value;
                dirty = true;
            }
        }
        
        // Clears callback functions for adding and removing actions
        // Usually occurs when a spell deactivates
        public void ClearCallbacks()
        {
            // spellDataModified is left in place, so changes to modifiers still notify the owner.
            addAction = null;
            removeAction = null;
        }
        
        // modifier is a SpellData object existing elsewhere in the program.
        public RemoveModifier AddModifier(SpellData modifier)
        {
            dirty = true;

            // Everytime we add a modifier, we need to check if that new modifier value is different, then
            // start our Action hunt
            Modifier newMod = new Modifier(this, modifier);
            // Actions are checked before the modifier joins the list, so the aggregate compared
            // here does not yet include the new modifier.
            HandleAddActions(ref newMod);
            
            modifiers.Add(newMod);
            // Raised after the list changes, so a handler that reads SData gets an aggregate that
            // includes the new modifier.
            spellDataModified();

            // The returned delegate is the only way to take this modifier off again; its
            // GameObject argument is ignored.
            return newMod.RemoveModifier;
        }

        protected void RemoveMod(Modifier mod)
        {
            dirty = true;
            // Removal goes by reference, so removing the same modifier twice leaves the list
            // unchanged but still calls removeAction and spellDataModified again.
            modifiers.Remove(mod);
            // Everytime we remove a modifier, we need to check the Action data in the modifier. 
            HandleRemoveActions(ref mod);
            spellDataModified();
        }

        private SpellData GetAggregate()
        {
            // Modifiers are folded onto the base in the order they were added; with none, the base
            // data is returned as is.
            var ret = sData;

            foreach(var mod in modifiers)
            {
                // The parameters of each modifier are combined onto the running result
                // through the overloaded + operator.
                ret += mod.modifierData;
            }
            return ret;
        }
        
        // What it says on the can; returns the data which was originally provided to the spell by its caller,
        // without any modifiers applied.
        public SpellData GetOriginalSpellData()
        {
            return sData;
        }

        private void HandleAddActions(ref Modifier newMod)
        {
            // After ClearCallbacks, modifiers are still stored and counted in the aggregate, but
            // no actions are added.
            if (addAction == null) return;
            
            var aggregateSData = GetAggregate();
            foreach (var pair in newMod.modifierData.Actions)
            {
                // If the new SpellData object comes with different Actions? Those
                // will be called immediately. If not, then there will have been no change
                // to our SpellData, and there won't be any cause for surprise.
                if (aggregateSData != pair.Key)
                    addAction(pair.Value);
            }
        }
        private void HandleRemoveActions(ref Modifier mod)
        {
            if (removeAction == null) return;

            var aggregateSData = GetAggregate();
            foreach (var pair in mod.modifierData.Actions)
            {
                if(aggregateSData != pair.Key)
                    removeAction(pair.Value);
            }
        }
        
        protected class Modifier
        {
            public SpellData modifierData;
            public SpellDataHandler handler;

            public Modifier(SpellDataHandler handler, SpellData data)
            {
                this.handler = handler;
                modifierData = data;
            }

            public void RemoveModifier(UnityEngine.GameObject spell)
            {
                handler.RemoveMod(this);
            }
        }
    }
}
