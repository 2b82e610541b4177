/*
 * A disposable UI element with visibility and a repaint that can be forced.
 */
using System;

namespace Brineria.UI 
{
    public interface IUIElement : 
        IDisposable
    {
        bool Visible { get; set; }
        void Repaint(bool force = false);
    }
}
