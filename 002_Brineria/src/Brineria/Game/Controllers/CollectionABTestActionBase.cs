/*
 * Applies an A/B test action that switches the items of a collection on or off, chosen either by
 * tag or by numeric ID. Subclasses supply the collection, the way to toggle an item and,
 * optionally, a way to release the collection. Execute fetches a fresh collection from
 * GetCollection for each listed value and hands it back through ReturnCollection after that pass.
 * Union lets two actions of the same runtime type and action type merge their value lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game.Controllers
{
    public abstract class CollectionABTestActionBase : ABTestAction
    {
        public enum ActionType
        {
            None = 0,
            IncludeByTag,
            ExcludeByTag,
            IncludeOnlyByTag,
            IncludeById,
            ExcludeById,
        }

        /// <summary>
        /// Selects how Execute reads values; None or any unlisted value makes Execute throw.
        /// </summary>
        public ActionType actionType;
        /// <summary>
        /// Tags, or IDs as decimal text, depending on actionType; null or empty tags and unparsable
        /// IDs are skipped.
        /// </summary>
        public DynamicArray<string> values;

        protected abstract void SetActive(object value, bool enabled);
        /// <summary>
        /// Called once per listed value; each returned collection is later passed to
        /// ReturnCollection.
        /// </summary>
        protected abstract IEnumerable GetCollection();

        protected CollectionABTestActionBase() { }

        public override void Execute(GameService gameService)
        {
            switch (actionType)
            {
                case ActionType.IncludeByTag:
                case ActionType.ExcludeByTag:
                case ActionType.IncludeOnlyByTag:
                    // IncludeOnlyByTag also disables every item that has none of the listed tags.
                    bool include = actionType != ActionType.ExcludeByTag;
                    // For each tag, a matching item is enabled, or disabled for ExcludeByTag. With
                    // IncludeOnlyByTag and tags a and b, an item tagged a is enabled in the a pass
                    // and left alone in the b pass because it carries a listed tag, while an item
                    // tagged only c is disabled in both passes.
                    for (var i = 0; i < values.size; i++)
                    {
                        string value = values.array[i];

                        if (string.IsNullOrEmpty(value)) continue;

                        Tag tag = (Tag)value;
                        IEnumerable collection = GetCollection();
                        IEnumerator enumerator = collection.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            object obj = enumerator.Current;
                            if (MatchByTag(obj, tag))
                            {
                                SetActive(obj, include);
                            }
                            else if (actionType == ActionType.IncludeOnlyByTag && !MatchByAnyTag(obj))
                            {
                                SetActive(obj, !include);
                            }
                        }

                        // Each tag's collection is handed back before the next one is fetched.
                        ReturnCollection(collection);
                    }
                    break;
                case ActionType.IncludeById:
                case ActionType.ExcludeById:
                    bool activated = actionType == ActionType.IncludeById;
                    for (var i = 0; i < values.size; i++)
                    {
                        int value;
                        // Values that are not integers are skipped.
                        if (!int.TryParse(values.array[i], out value)) continue;

                        IEnumerable collection = GetCollection();
                        IEnumerator enumerator = collection.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            object item = enumerator.Current;

                            if (MatchById(item, value))
                            {
                                SetActive(item, activated);
                                // Stops at the first item with the ID, so only that one item
                                // changes.
                                break;
                            }
                        }
                        ReturnCollection(collection);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// IHaveTags is checked first, then IObjectWithTags; any other object never matches.
        /// </summary>
        protected virtual bool MatchByTag(object value, Tag tag)
        {
            IHaveTags obj = value as IHaveTags;
            if (obj != null)
            {
                return TagUtility.HasTag(obj, tag);
            }
            IObjectWithTags objectWithTags = value as IObjectWithTags;
            if (objectWithTags != null)
            {
                return TagUtility.HasTag(objectWithTags, tag);
            }
            return false;
        }

        /// <summary>
        /// Only IHaveID items can match.
        /// </summary>
        protected virtual bool MatchById(object value, int id)
        {
            IHaveID obj = value as IHaveID;
            if (obj != null)
            {
                return obj.ID == id;
            }
            return false;
        }

        /// <summary>
        /// True when the object carries any non-empty tag from values.
        /// </summary>
        private bool MatchByAnyTag(object obj)
        {
            for (var i = 0; i < values.size; i++)
            {
                string value = values.array[i];
                if (!string.IsNullOrEmpty(value) && MatchByTag(obj, (Tag)value)) return true;
            }
            return false;
        }

        /// <summary>
        /// Merges only when both actions have the same runtime type and actionType; otherwise it
        /// returns false and changes nothing. The other action's values are added through
        /// AddUniqueObject.
        /// </summary>
        public override bool Union(ABTestAction action)
        {
            if (action.GetType() != GetType())
            {
                return false;
            }

            CollectionABTestActionBase other = action as CollectionABTestActionBase;

            if (other == null || other.actionType != actionType)
            {
                return false;
            }

            for (var i = 0; i < other.values.size; i++)
            {
                values.AddUniqueObject(other.values.array[i]);
            }

            return true;
        }

        /// <summary>
        /// Does nothing by default; a subclass that pools its collection releases it here.
        /// </summary>
        protected virtual void ReturnCollection(IEnumerable repository) { }
    }
}
