/// <summary>
/// Keeps name, EMPID and email in static properties, so one set is shared process-wide.
/// </summary>
public class employee
{
    public static string name { get; set; }

    public static string EMPID { get; set; }

    public static string email { get; set; }

    public employee()
    {

    }
}
