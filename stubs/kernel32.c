/* Stand-in for the Windows console call of kernel32.dll, which Mono lacks: there is no Windows console to watch here. */
int SetConsoleCtrlHandler(void *handler, int add)
{
    return 1;
}
