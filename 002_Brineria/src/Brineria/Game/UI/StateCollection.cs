/*
 * Groups views under integer states and shows exactly the views of one chosen state while hiding
 * all the others it knows about. Views are registered per state with SubmitViewState, which also
 * records them in one shared list of every view, and that list is what gets hidden on activation.
 * ActivateState and ActivateMany show the requested views and hide the rest. Every visibility
 * change goes through DoSwitchViewVisibility, which tries the subclass hook first and then falls
 * back to IVisibleElement or GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Collections;
using Brineria.Game.UI.Views;
using UnityEngine;

namespace Brineria.Game.UI
{
    /// <summary>
    /// A collection of views whose visibility is switched per state.
    /// </summary>
    public abstract class StateCollection
    {
        /// <summary>
        /// Every distinct view submitted under any state; RemoveViewState leaves views here, so a
        /// removed view is still hidden by later activations.
        /// </summary>
        protected readonly DynamicArray< object > views;
        protected readonly Dictionary< int, DynamicArray< object > > states;

        /// <summary>
        /// Subclass hook; returning false hands the view to SwitchViewVisibilityOfCommonTypes.
        /// </summary>
        protected abstract bool SwitchViewVisibility( object view, bool visible );

        protected StateCollection()
        {
            views = new DynamicArray< object >();
            states = new Dictionary<int, DynamicArray<object>>( BRARIMEX.Int32Comparer.Default );
        }

        /// <summary>
        /// Creates the state's list on first use; AddUniqueObject keeps one entry per view both in
        /// the shared list and in each state's list.
        /// </summary>
        public void SubmitViewState( int state, object view )
        {
            DynamicArray<object> views;
            if( !this.states.TryGetValue( state, out views ) || views == null )
            {
                this.states[ state ] = views = new DynamicArray<object>();
            }
            this.views.AddUniqueObject( view );
            views.AddUniqueObject( view );
        }

        /// <summary>
        /// Keys of other types (bools, enums) are taken by their integer value.
        /// </summary>
        public void SubmitViewState( object state, object view )
        {
            // Convert.ToInt32 maps a null key to 0, so null and state 0 share the same views.
            this.SubmitViewState( Convert.ToInt32( state ), view );
        }

        public bool ActivateState( object key )
        {
            return this.ActivateState( Convert.ToInt32( key ) );
        }

        /// <summary>
        /// Returns false for an unknown state; otherwise it returns the result of removing the view
        /// from that state's list only.
        /// </summary>
        public bool RemoveViewState( int state, object view )
        {
            DynamicArray<object> views;
            if( !this.states.TryGetValue( state, out views ) )
            {
                return false;
            }
            return views.RemoveObject( view );
        }

        /// <summary>
        /// With null, every non-null registered view is hidden, which is how Deactivate works.
        /// </summary>
        public void ActivateView( object view )
        {
            int index = this.views.IndexOf( view );
            for( int i = 0; i < this.views.size; i++ )
            {
                this.DoSwitchViewVisibility( this.views.array[ i ], i == index );
            }
        }

        public void ActivateMany( IList collection )
        {
            // A null or empty collection hides everything.
            if( collection == null || collection.Count < 1)
            {
                ActivateView( null );
                return;
            }

            using( var hideAll = DynamicArray< object >.Lazy.Get() )
            {
                // Works on a copy so that shown views can be struck out without changing the
                // registered list.
                hideAll.AddRange( this.views );
                for( int i = 0, count = collection.Count; i < count; i++ )
                {
                    var obj = collection[ i ];
                    if( obj == null )
                    {
                        continue;
                    }

                    // Views never submitted are skipped; a repeated entry is shown once, because
                    // its slot is already null after the first match.
                    int index = hideAll.IndexOfReference( obj );
                    if( index < 0 )
                    {
                        continue;
                    }

                    hideAll.array[ index ] = null;
                    this.DoSwitchViewVisibility( obj, true );
                }

                // Whatever was not struck out is hidden, after all requested views have been
                // shown.
                for( int i = 0; i < hideAll.size; i++ )
                {
                    object hide = hideAll.array[ i ];
                    if( hide == null )
                    {
                        continue;
                    }

                    this.DoSwitchViewVisibility( hide, false );
                }
            }
        }

        public bool ActivateState( int key )
        {
            DynamicArray<object> views;
            // For an unknown key, views stays null and everything is hidden; the return value only
            // reports whether the key existed.
            var result = this.states.TryGetValue( key, out views );
            this.ActivateMany( views );
            return result;
        }

        public void Deactivate()
        {
            this.ActivateView( null );
        }

        protected virtual bool SwitchViewVisibilityOfCommonTypes( object view, bool visible )
        {
            if( view is IVisibleElement )
            {
                (view as IVisibleElement).SetVisible( visible );
            }
            else if( view is GameObject )
            {
                (view as GameObject).SetActive( visible );
            }
            else
            {
                return false;
            }
            return true;
        }

        private void DoSwitchViewVisibility( object view, bool visible )
        {
            if( view == null )
            {
                return;
            }

            // Views of any other type are left untouched.
            if( SwitchViewVisibility( view, visible ) )
            {
                return;
            }

            if( this.SwitchViewVisibilityOfCommonTypes( view, visible ) )
            {
                return;
            }
        }
    }
}
