/*
 * Declares an empty LayoutItem type in the Layout namespace.
 */
namespace Layout
{
    class LayoutItem
    {
    }
}
