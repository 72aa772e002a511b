/*
 * Declares three enumerations with explicit integer values, so each member maps to a fixed number.
 * In every enum the values run consecutively from zero with no gaps.
 */
using dvmcc;
using TelnetServer;

namespace MCXSimulator
{
    public enum MemoryType
    {
        NVM_MEMAUTO=0,
        NVM_MEMRAM=1,
        NVM_MEMROM=2,
        NVM_MEMCONST=3,
        NVM_MEME2P=4,
        NVM_MEMSTACK=5
    }
    public enum RunMode
    {
        NVM_RUN=0,
        NVM_RUNB=1,
        NVM_RUNTO=2,
        NVM_STEPINSIDE=3,
        NVM_STEPOVER=4,
        NVM_PAUSE=5
    }
    public enum AppStatusEvent
    {
        /// <summary>
        /// The values run 0 through 13 without gaps, so casting any int in that range gives a named
        /// member.
        /// </summary>
        errNVMOk=0,errNVMError=1,errNVMInvalidPackage=2,errNVMArrayIndex=3,errNVMTerminated=4,
        errNVMInvalidRamAddr=5,errNVMInvalidOpCode=6,errNVMInvalidRomAddr=7,errNVMStackOverflow=8,
        errNVMWatchdog=9,errNVME2PError=10,errNVMFlashError=11,errNVMInit=12,errNVMBreakpoint=13
    }
}
