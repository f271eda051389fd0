/*
 * Carries a newly selected item together with the item that was selected before it.
 */
namespace ca.talvetec.view.controls
{
  public class ItemSelectedEventArgs
  {
    public object Item;
    public object PreviousItem;

    public ItemSelectedEventArgs( object item, object previousItem )
    {
      this.Item = item;
      this.PreviousItem = previousItem;
    }
  }
}
