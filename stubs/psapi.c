/* Stand-in for Windows' psapi.dll, built as libpsapi.so off Windows: only EmptyWorkingSet,
   which ComputerTools.ClearMemory calls. It trims nothing; like psapi it answers non-zero
   for a process handle and zero for none. */
int EmptyWorkingSet(void *process)
{
    return process != 0;
}
