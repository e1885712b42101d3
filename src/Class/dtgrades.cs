/// <summary>
/// Shares one grade summary DataTable across the process through a static property.
/// </summary>
public class dtgrades
{
    public static System.Data.DataTable dtgradesummary { get; set; }

    public dtgrades()
    {

    }

}
