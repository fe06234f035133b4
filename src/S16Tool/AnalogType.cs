/*
 * Defines two enums: byte-sized analog channel kinds numbered 0 to 7, and ItemType, listing value
 * kinds from plain numbers and text to matrix positions.
 */
namespace S16Tool
{
    public enum AnalogType : byte
    {
        UNKNOWN = 0,
        CT      = 1,
        VT      = 2,
        PEAK    = 3,
        CTRL    = 4,
        SPARE1  = 5,
        SPARE2  = 6,
        SPARE3  = 7
    }

    public enum ItemType
    {
        none,
        integer,
        floating,
        boolean,
        enumeration,
        counter,
        text,
        matrix_col,
        matrix_row,
        matrix_id
    }
}
