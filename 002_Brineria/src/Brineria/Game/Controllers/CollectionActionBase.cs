/*
 * Switches entries of a collection on or off according to a list of tags or ids, while subclasses
 * supply the collection, the toggle and any cleanup. Execute asks GetCollection for a collection
 * once per listed value and walks it. It calls SetActive on entries chosen by MatchByTag or
 * MatchById, then hands the collection to ReturnCollection before moving to the next value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using Object = UnityEngine.Object;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents the base of actions that apply to the objects of a collection selected by tag or by id.
    /// </summary>
    public abstract class CollectionActionBase
    {
        public CollectionActionType actionType;
        /// <summary>
        /// Tag names or decimal ids, read according to actionType; empty tags and ids that fail to
        /// parse are skipped.
        /// </summary>
        public DynamicArray<string> values;

        public virtual void Execute(GameService gameService)
        {
            switch (actionType)
            {
            case CollectionActionType.IncludeByTag:
            case CollectionActionType.ExcludeByTag:
            case CollectionActionType.IncludeOnlyByTag:
                // Include and IncludeOnly turn matches on, while Exclude turns them off. Example:
                // ExcludeByTag with values ["", "vip"] skips the empty entry and disables every
                // entry tagged vip.
                bool setActive = actionType != CollectionActionType.ExcludeByTag;
                // With IncludeOnlyByTag, only the first tag pass disables non-matching entries, so
                // entries that carry any listed tag stay on.
                bool firstTagPass = true;
                for (int t = 0; t < values.size; t++)
                {
                    var arrayValue = values.array[t];
                    if (string.IsNullOrEmpty( arrayValue ))
                        continue;

                    var tag = (Tag)arrayValue;
                    // Each value gets its own collection, released after its pass, so a pooled
                    // subclass borrows and returns once per value.
                    var collection = GetCollection();
                    var collectionEnumerator = collection.GetEnumerator();
                    while (collectionEnumerator.MoveNext())
                    {
                        var value = collectionEnumerator.Current;
                        if ( MatchByTag( value, tag ))
                            SetActive( value, setActive );
                        else if(actionType == CollectionActionType.IncludeOnlyByTag && firstTagPass)
                            SetActive( value, !setActive );
                    }

                    ReturnCollection( collection );
                    firstTagPass = false;
                }
                break;
            case CollectionActionType.IncludeById:
            case CollectionActionType.ExcludeById:
                bool activate = actionType == CollectionActionType.IncludeById;
                for (int t = 0; t < values.size; t++)
                {
                    int tag;
                    string arrayValue = values.array[t];
                    if (!int.TryParse( arrayValue, out tag ))
                        continue;

                    var collection = GetCollection();
                    var collectionEnumerator = collection.GetEnumerator();
                    while (collectionEnumerator.MoveNext())
                    {
                        var value = collectionEnumerator.Current;
                        // Only the first entry with this id is changed; the scan stops there.
                        if ( MatchById( value, tag ))
                        {
                            SetActive( value, activate );
                            break;
                        }
                    }

                    ReturnCollection( collection );
                }
                break;
            default:            
                // Any actionType not handled above throws.
                throw new ArgumentOutOfRangeException();
            }
        }

        #region Virtual Methods
        protected abstract void SetActive(object value, bool enabled);
        protected abstract IEnumerable GetCollection();
        /// <summary>
        /// IHaveTags is checked before IObjectWithTags; entries implementing neither never match.
        /// </summary>
        protected virtual bool MatchByTag(object value, Tag tag)
        {
            var tagged = value as IHaveTags;
            if (tagged != null)
                return TagUtility.HasTag( tagged, tag );

            var objectWithTags = value as IObjectWithTags;
            if (objectWithTags != null)
                return TagUtility.HasTag( objectWithTags, tag );

            return false;
        }

        /// <summary>
        /// Entries without IHaveID never match an id.
        /// </summary>
        protected virtual bool MatchById(object value, int id)
        {
            var haveId = value as IHaveID;
            if (haveId != null)
                return haveId.ID == id;

            return false;
        }

        /// <summary>
        /// No-op by default; override it when GetCollection hands out a pooled collection that must
        /// be given back.
        /// </summary>
        protected virtual void ReturnCollection(IEnumerable repository)
        {
        }
        #endregion

        #region Log Methods
        [System.Diagnostics.Conditional("DEBUG_AB_TEST")]
        protected static void Print(string name)
        {
            string log = "ABTest: " + name;
        }

        [System.Diagnostics.Conditional("DEBUG_AB_TEST")]
        protected static void PrintError(string name)
        {
            string log = "ABTest: " + name;
        }
        #endregion
    }
}
