/*
 * Groups of filter options: Type options exclude each other, Category options are ticked freely.
 */
namespace CyneRix.ClientApp.Models;

public enum FilterType
{
    Type,
    Category
}
