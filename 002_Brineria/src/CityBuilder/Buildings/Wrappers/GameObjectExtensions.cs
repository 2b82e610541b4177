/*
 * Temporarily hides a GameObject hierarchy. DisableRenderers switches off every Renderer beneath
 * it, inactive children included, records each one's previous enabled flag, and returns a
 * disposable that writes those flags back. The caller must keep the returned object and dispose it
 * to make the hierarchy visible again.
 */
using System;
using UnityEngine;

namespace CityBuilder.Buildings.Wrappers
{
    public static class GameObjectExtensions
    {
        public static IDisposable DisableRenderers(this GameObject gameObject)
        {
            var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
            var skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            // One flag per entry of both arrays, in the order the restore loops walk them; three
            // renderers, one of them skinned, give four flags.
            var states = new bool[renderers.Length + skinnedMeshRenderers.Length];
            var index = 0;

            for (int i = 0; i < renderers.Length; i++) {
                states[index] = renderers[i].enabled;
                renderers[i].enabled = false;
                index++;
            }

            for (int i = 0; i < skinnedMeshRenderers.Length; i++) {
                // The second pass records the state captured by the first pass.
                states[index] = states[Array.IndexOf(renderers, skinnedMeshRenderers[i])];
                skinnedMeshRenderers[i].enabled = false;
                index++;
            }

            var disposable = new BRARIMEX.DisposableObject();
            disposable.Disposing += 
                (source, disposing) => {
                    // Restores only on explicit disposal. Renderers destroyed in the meantime are
                    // skipped, but localIndex still advances so the flags stay aligned.
                    if (!disposing)
                        return;
                    var localIndex = 0;
                    for (var i = 0; i < renderers.Length; i++) {
                        if (renderers[i] != null)
                            renderers[i].enabled = states[localIndex];

                        localIndex++;
                    }

                    for (var i = 0; i < skinnedMeshRenderers.Length; i++) {
                        if (skinnedMeshRenderers[i] != null)
                            skinnedMeshRenderers[i].enabled = states[localIndex];

                        localIndex++;
                    }
                };

            return disposable;
        }
    }
}
