/// <summary>
/// Holds an appraiser's Name, Status and level; the constructor stores all three arguments
/// unchanged.
/// </summary>
public class Appraiser
{
    public Appraiser(string name, string status,int Level)
    {
        Name = name;
        Status = status;
        level = Level;
    }

    public string Name { get; set; }
    public string Status { get; set; }
    public int level { get; set; }
}
