/*
 * Public class with no members of its own, so its instances carry no data.
 */
namespace Quicker.Public.Searching
{
    public class SearchSettingField
    {

    }
}
