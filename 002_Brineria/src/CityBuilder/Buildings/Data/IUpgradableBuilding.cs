/*
 * Contract for a building whose upgrade level can be set directly or advanced, with property
 * change notification.
 */
using UnityEngine;
using System.ComponentModel;

namespace CityBuilder.Buildings.Data
{
    public interface IUpgradableBuilding: INotifyPropertyChanged
    {
        void SetUpgrade(int level);
        void Upgrade();
        void CircularUpdate();
        int UpgradeLevel { get; set; }
    }
}
