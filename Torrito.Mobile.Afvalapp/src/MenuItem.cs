/*
 * Holds one menu entry: a display label and the key it sends for navigation.
 */
namespace Torrito.Mobile.Afvalapp
{
    public class MenuItem
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
