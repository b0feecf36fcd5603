namespace CYRARIX
{
    /// <summary>
    /// Callback of an invoke: receives the result's code, msg and data (as JSON text, or null).
    /// </summary>
    public delegate void FNBack(int code, string msg, string data);
}
