/*
 * Walks up from a control's parent and returns the nearest ancestor of type T, or null if there is
 * none; the control itself is not checked.
 */
using System.Windows.Forms;

namespace cz.ralnoria.telvator.manager
{
    public static class ManagerUtil
    {
        public static T FindParent<T>(Control c) where T : Control
        {
            Control parent = c.Parent;
            while (parent != null)
            {
                if (parent is T)
                    return (T)parent;
                else
                    parent = parent.Parent;
            }

            return null;
        }
    }
}
