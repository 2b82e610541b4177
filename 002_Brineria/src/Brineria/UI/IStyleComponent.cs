/*
 * Style contracts: a color style chains to a base style, and a style component holds a style,
 * reports its active state, and takes state and event names as strings.
 */
using UnityEngine.UI;

using NameKey32 = BRARIMEX.NameKey32;

namespace Brineria.UI
{
    public interface IComplexColorStyle
    {
        IComplexColorStyle BaseColorStyle {get;}
        ColorStyle ColorStyle {get;}
    }

    public interface IStyleComponent
    {
        IComplexColorStyle Style {get;set;}
        string ActiveState {get;}

        void SetState(string styleState);
        void SetEvent(string uiStyleEvent);
    }
}
