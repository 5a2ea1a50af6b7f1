// The studio framework's ColorNames, written from its callers: colours for ColorExtension.LogHeader,
// named as Unity rich text spells them.
namespace Common.Extensions
{
    public enum ColorNames
    {
        red,
        green,
        yellow,
    }
}
