// Stands in for System.Runtime.InteropServices.Marshal.ReleaseComObject, which throws under Mono for
// every object that is not a COM object. In the global namespace it is found before the report
// builders' using of System.Runtime.InteropServices; it releases what the Excel replacement holds.
public static class Marshal
{
    public static int ReleaseComObject(object o)
    {
        (o as System.IDisposable)?.Dispose();
        return 0;
    }
}
