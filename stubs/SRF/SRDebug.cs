// Stand-in for SRDebugger's SRDebug: the in-game debug console is not part of this build, so Init has nothing to set up.
public static class SRDebug
{
    public static void Init() { }
}
