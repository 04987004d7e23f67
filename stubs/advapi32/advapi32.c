/* Stand-in for the Windows service control manager's SetServiceStatus (advapi32.dll), which
   does not exist under Mono: it accepts the status and returns TRUE. Built as libadvapi32.so
   into the service's output folder. */
int SetServiceStatus(void *handle, void *serviceStatus)
{
    return 1;
}
