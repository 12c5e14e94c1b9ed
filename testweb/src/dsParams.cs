/// <summary>
/// Carries one parameter name and its value, and the value may be null.
/// </summary>
public class dsParams
{
    public string paramsname = string.Empty;
    public object paramsvalue = null;

    public dsParams(string _paramsname, object _paramsvalue)
    {
        paramsname = _paramsname;
        paramsvalue = _paramsvalue;
    }
}
