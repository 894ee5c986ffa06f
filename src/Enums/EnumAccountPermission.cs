/*
 * Permission bits in one long value: apart from k0, which is zero, each member kN is the single
 * bit 2^(N-1), so values combine with | and are tested with &.
 */
using System;

namespace LandaTix.Code.Enums
{
    [Flags]
    public enum EnumAccountPermission:long
    {
        /// <summary>
        /// k0 is zero, so OR-ing it changes nothing and HasFlag(k0) is true for every value.
        /// </summary>
        k0 = 0,
        k1 = 1,
        k2 = 2,
        k3 = 4,
        k4 = 8,
        k5 = 16,
        k6 = 32,
        k7 = 64,
        k8 = 128,
        k9 = 256,
        k10 = 512,
        k11 = 1024,
        k12 = 2048,
        k13 = 4096,
        k14 = 8192,
        k15 = 16384,
        k16 = 32768,
        k17 = 65536,
        k18 = 131072,
        k19 = 262144,
        k20 = 524288,
        k21 = 1048576,
        k22 = 2097152,
        k23 = 4194304,
        k24 = 8388608,
        k25 = 16777216,
        k26 = 33554432,
        k27 = 67108864,
        k28 = 134217728,
        k29 = 268435456,
        k30 = 536870912,
        k31 = 1073741824,
        /// <summary>
        /// From k32 on, the values pass int.MaxValue, so the enum needs long underneath.
        /// </summary>
        k32 = 2147483648,
        k33 = 4294967296,
        k34 = 8589934592,
        k35 = 17179869184,
        k36 = 34359738368,
        k37 = 68719476736,
        k38 = 137438953472,
        k39 = 274877906944,
        k40 = 549755813888,
        k41 = 1099511627776,
        k42 = 2199023255552,
        k43 = 4398046511104,
        k44 = 8796093022208,
        k45 = 17592186044416,
        /// <summary>
        /// all is 2^45 - 1 = 35184372088831, with bits 0 through 44 set.
        /// </summary>
        all = k0| k1| k2| k3| k4| k5| k6| k7| k8| k9| k10| k11| k12| k13| k14| k15| k16| k17| k18| k19| k20| k21| k22| k23| k24| k25| k26| k27| k28| k29| k30| k31| k32| k33| k34| k35| k36| k37| k38| k39| k40| k41| k42| k43| k44| k45,
    }
}
