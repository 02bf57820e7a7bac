/// <summary>
/// The menu's pages by the index of their footer button.
/// </summary>
public enum SGPageIndex
{
    INVENTORY_PAGE = 3
}
