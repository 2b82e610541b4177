/*
 * A serializable value that pairs a GameObject with a property name and a value wrapped in
 * UnityProperty, all three set only by the constructor; the name and the object can be read back.
 */
using System;
using UnityEngine;


namespace Brineria
{

    [Serializable]
    public struct GameObjectProperty
    {
        #region Fields

        [SerializeField]
        private string propertyName;
        [SerializeField]
        private GameObject gameObject;
        [SerializeField]
        private UnityProperty value;

        #endregion




        public GameObjectProperty(GameObject gameObject, string propertyName, object value)
        {
            this.gameObject = gameObject;
            this.propertyName = propertyName;
            this.value = new UnityProperty(value);
        }


        public string PropertyName
        {
            get { return propertyName; }
        }

        public GameObject GameObject
        {
            get { return gameObject; }
        }
    }
}
