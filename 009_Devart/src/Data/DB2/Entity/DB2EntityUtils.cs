/*
 * Defines two DB2 entity enumerations. Their literals mix decimal and hexadecimal, and each value
 * matches the number in its member's name.
 */
namespace Devart.Data.DB2.Entity
{
    using Devart.Common.Entity;

    internal enum Db2TypeCode
    {
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10,
        Code11 = 11,
        Code12 = 12,
        Code13 = 13,
        Code14 = 14,
        Code15 = 15,
        /// <summary>
        /// 0x10 is 16, 0x1f is 31 and 0x29 is 41. No member has the value 30 or any value from 34
        /// to 39.
        /// </summary>
        Code16 = 0x10,
        Code17 = 0x11,
        Code18 = 0x12,
        Code19 = 0x13,
        Code20 = 20,
        Code21 = 0x15,
        Code22 = 0x16,
        Code23 = 0x17,
        Code24 = 0x18,
        Code25 = 0x19,
        Code26 = 0x1a,
        Code27 = 0x1b,
        Code28 = 0x1c,
        Code29 = 0x1d,
        Code31 = 0x1f,
        Code32 = 0x20,
        Code33 = 0x21,
        Code40 = 40,
        Code41 = 0x29,
        Code42 = 0x2a
    }

    /// <summary>
    /// Members start at 1, so default(Db2IdentityKind), which is 0, matches none of them.
    /// </summary>
    internal enum Db2IdentityKind
    {
        a = 1,
        b = 2,
        c = 3
    }
}
