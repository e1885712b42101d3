/// <summary>
/// Holds one appraisee's six strings (Name, Dept, EMP, GroupName, FormID, Category); the
/// constructor stores each argument unchanged and every property stays settable afterwards.
/// </summary>
public class Appraisee
{
    public Appraisee(string name,string dept,string eMP,string groupName,string formID,string category)
    {
        Name = name;
        Dept = dept;
        EMP = eMP;
        GroupName = groupName;
        FormID = formID;
        Category = category;
    }

    public string Name { get; set; }
    public string Dept { get; set; }
    public string EMP { get; set; }
    public string GroupName { get; set; }
    public string FormID { get; set; }
    public string Category { get; set; }
}
