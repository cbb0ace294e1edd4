/* Stand-in for the one call COMASMReg makes into Windows' kernel32, built into libkernel32.so
   beside COMASMReg.exe off Windows. The process already writes to the terminal it was started
   from, so there is no console to allocate: it reports success. */
int AllocConsole(void)
{
    return 1;
}
