/*
 * Value structs carry descriptive details of a computer and its processors; they hold no logic, so
 * unset fields stay null or zero.
 */
using System;

namespace Raldatro.SystemInformation
{
    public struct ComputerInformation
    {
        public string Name;
        public string Manufacturer;
        public string Model;
        public Int32 PhysicalProcessors;
    }

    public struct ProcessorInformation
    {
        public string Name;
        public string SerialNumber;
        public string Manufacturer;
        public Int32 Cores;
        public Int32 AddressWidth;
        public Int32 ClockSpeed;
    }
}
