/*
 * Tracks whether the main camera is inside this object's trigger and publishes the flag through
 * PropertyChanged. Start waits for the building editor service and then watches its edit mode. The
 * collider is enabled only while the editor is not in edit mode. OnDestroy disposes that watch.
 */
using UnityEngine;

using Brineria;
using CityBuilder.Building.Editing;
using System.ComponentModel;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Reactive;
using BRARIMEX.Utility;

public class CameraCollider : MonoBehaviour, INotifyPropertyChanged
{
    protected PropertyWatch     editModeWatch;
    protected readonly ReactiveProxy     reactive;

    protected bool              inCameraCollision;

    protected Collider          cacheCollider;

    protected CameraCollider ()
    {
        reactive = new ReactiveProxy( this );
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged
    {
        add { reactive.PropertyChanged += value; }
        remove { reactive.PropertyChanged -= value; }
    }
    #endregion

    #region Unity Lifecycle
    protected void Start ()
    {
        // The callback runs once the INewSceneBuildingEditor service becomes available, and the
        // watch it creates is kept so OnDestroy can dispose of it.
        Services.Wait( typeof ( INewSceneBuildingEditor ), ( services, o ) =>
        {
            INewSceneBuildingEditor building = o as INewSceneBuildingEditor;
            editModeWatch = SceneBuildingEditorWatch.InEditMode( building, ( x, e ) =>
            {
                // The collider is turned off while the editor is in edit mode and back on when it
                // leaves.
                UnityTools.TrySetActive( Collider, ( !( o as INewSceneBuildingEditor ).InEditMode ) );
            }
            , false );
        } );
    }

    protected void OnDestroy ()
    {
        if ( editModeWatch != null )
            editModeWatch.Dispose ();
    }
    public void OnTriggerEnter ( Collider other )
    {
        // Only colliders tagged MainCamera change the flag.
        if ( other.CompareTag( "MainCamera" ) )
            InCameraCollision = true;
    }

    public void OnTriggerExit ( Collider other )
    {
        if ( other.CompareTag( "MainCamera" ) )
            InCameraCollision = false;
    }
    #endregion

    #region Properties
    public bool InCameraCollision
    {
        get
        {
            return inCameraCollision;
        }
        set
        {
            // Goes through the reactive proxy so PropertyChanged is raised for subscribers of
            // InCameraCollision.
            reactive.SetProperty ( ref inCameraCollision, value, "InCameraCollision" );
        }
    }

    public Collider Collider
    {
        get
        {
            // Looks the collider up on first access and caches it.
            return cacheCollider ?? ( cacheCollider = this.GetComponentQuick<Collider>() );
        }
    }
    #endregion
}
