/*
 * Runs one of two callbacks when the unit ends. Disposing commits unless Revert was called first,
 * and Revert fires onRevert at most once. Dispose then drops both callbacks, so neither can run
 * afterwards.
 */
using System;
using BRARIMEX;

namespace CityBuilder.Buildings.Data
{
    public class UnitOfWork : DisposableObject, IUnitOfWork
    {
        public Action onCommit;
        public Action onRevert;

        protected bool mHasRevert;
        protected bool mHasExhausted;

        #region Public interface


        public void Revert()
        {
            mHasRevert = true;
            DoRevert();
        }

        #endregion Public interface

        protected void DoCommit()
        {
            if (mHasRevert)
            {
                return;
            }

            if (onCommit != null)
            {
                onCommit();
            }
        }


        /// <summary>
        /// Three guards apply: nothing runs after disposal, nothing runs unless Revert set the
        /// flag, and nothing runs on a second call, because mHasExhausted is set before the
        /// callback runs.
        /// </summary>
        protected void DoRevert()
        {
            if (IsDisposed)
            {
                return;
            }

            if (!mHasRevert)
            {
                return;
            }

            if (mHasExhausted)
            {
                return;
            }

            mHasExhausted = true;

            if (onRevert != null)
            {
                onRevert();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoCommit();
            }

            onCommit = null;
            onRevert = null;
        }
    }
}
