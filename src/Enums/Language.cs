/*
 * Undefined is 0, the default of an unset Language field.
 */
namespace PrettySpeech.Common.Enums
{
    public enum Language
    {
        Undefined,
        English,
        Italian,
        Russian
    }
}
