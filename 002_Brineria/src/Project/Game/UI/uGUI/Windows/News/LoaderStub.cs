/*
 * Wraps one WWW download in a promise and polls it in OnLateUpdate. Load starts the request and
 * returns the promise. Each late update then either rejects the promise with the error text or
 * resolves it with the finished WWW, and the stub disposes itself after either outcome. Uri keeps
 * the address that was passed to Load.
 */
using Brineria;
using System;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.News
{
    public class LoaderStub : RuntimeComponent, IDisposable, IComponent, IRuntimeComponent, ILateUpdateComponent, IInitializeComponent
    {
        protected WWW loader;
        protected Promises.Deferred<WWW> promise;

        public LoaderStub() : base(true)
        {

        }

        public string Uri
        {
            get;
            protected set;
        }

        public Promises.IPromise<WWW> Load(string uri)
        {
            promise = new Promises.Deferred<WWW>();
            loader = new WWW(uri);
            Uri = uri;
            return promise;
        }

        private bool Complete()
        {
            promise.Resolve(loader);
            return true;
        }

        private bool Error(string error)
        {
            promise.Reject(error);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            loader = null;
            promise = null;
        }

        public void OnLateUpdate()
        {
            bool isCompleted = false;

            // The error is checked first, so a failed request is rejected rather than resolved
            // even if it also reports that it is done.
            if (!string.IsNullOrEmpty(loader.error))
                isCompleted = Error(loader.error);
            else if (loader.isDone)
                isCompleted = Complete();

            if (isCompleted)
                Dispose();
        }
    }

}
