/*
 * A list row that hands context-menu openings and drags to its owning VariablesListView, and
 * defers plain clicks on already selected rows until release so a multi-selection stays intact for
 * dragging.
 */
namespace torneTec.MeasurementConfiguration.Control
{
   using System.Windows.Controls;
   using System.Windows.Input;

   internal class VariablesListViewItem : ListViewItem
  {
      private readonly VariablesListView listView;

      public VariablesListViewItem(VariablesListView listView) {
      this.listView = listView;
      this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;

      }

      protected override void OnContextMenuOpening(ContextMenuEventArgs e)
      {
         this.listView.OnContextMenuOpening(this, e);
      }

      protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
      {
         // Pressing a selected row without Ctrl or Shift is ignored, so the selection is not
         // reduced to this row before a drag starts.
         if (this.IsSelectionChanging())
         {
            base.OnMouseLeftButtonDown(e);
         }
      }

      protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
      {
         if (this.IsSelectionChanging())
         {
            base.OnMouseLeftButtonUp(e);
         }
         else
         {
            // The withheld press is replayed on release, so a plain click without a drag still
            // selects this row.
            base.OnMouseLeftButtonDown(e);
         }
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
         base.OnMouseMove(e);

         if (e.LeftButton == MouseButtonState.Pressed)
         {
            this.listView.StartDrag();
         }
      }

      private bool IsSelectionChanging()
      {
         return !this.IsSelected || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift) ||
                Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.RightCtrl);
      }
   }
}
