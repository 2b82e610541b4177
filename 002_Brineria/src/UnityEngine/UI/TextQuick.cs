/*
 * Text subclass that implements IUIText by forwarding its Text and RichText members to the
 * inherited text and supportRichText properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Brineria.UI;

namespace UnityEngine.UI
{
    public class TextQuick: Text, IUIText
    {
        #region Interfaces

        // IUIText

        public string Text
        {
            get { return this.text; }

            set { this.text = value; }
        }

        public bool RichText
        {
            get { return this.supportRichText; }

            set { this.supportRichText = value; }
        }

        #endregion
    }
}
