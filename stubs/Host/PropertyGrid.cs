// Stand-in for the host's property grid (torneTec.Visualization.PropertyGrid, the IXGrid service): the grid
// shows the properties of the object it is given and is brought to front as a tool window. There is no window
// here: it keeps the selected object and whether it was brought to front.
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Host
{
    public class PropertyGrid : IXGrid
    {
        public object SelectedObject { get; private set; }

        public bool IsInFront { get; private set; }

        public void BringToFront() => IsInFront = true;

        public void SetSelectedObject(object selectedObject, object context)
        {
            SelectedObject = selectedObject;
        }
    }
}
