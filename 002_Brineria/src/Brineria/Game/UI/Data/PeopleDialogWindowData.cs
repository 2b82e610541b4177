/*
 * Dialog window model. The dialog and confirm texts are serialized and set through SetProperty.
 */
using System;
using UnityEngine;

namespace Brineria.Game.UI.Data
{
    public class PeopleDialogWindowData : UIViewData
    {
      [SerializeField] protected string dialogText;
      [SerializeField] protected string confirmText;
      /// <summary>
      /// The confirm and reject callbacks receive the dialog window. They are plain fields, so
      /// assigning them bypasses SetProperty.
      /// </summary>
      protected Action<IPeopleDialogWindow> confirmAction;
      protected Action<IPeopleDialogWindow> rejectAction;

      public string DialogText
      {
        get { return this.dialogText; }
        set { this.SetProperty(ref this.dialogText, value); }
      }

      public string ConfirmText
      {
        get { return this.confirmText; }
        set { this.SetProperty(ref this.confirmText, value); }
      }

      public Action<IPeopleDialogWindow> ConfirmAction
      {
        get { return this.confirmAction; }
        set { this.confirmAction = value; }
      }

      public Action<IPeopleDialogWindow> RejectAction
      {
        get { return this.rejectAction; }
        set { this.rejectAction = value; }
      }
    }
}
