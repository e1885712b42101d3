/// <summary>
/// Holds one appraisee's profile and attendance strings (name, dept, role, joined, lastpromoDate,
/// ABS, LATE, MED). For each of the eight arguments, the constructor stores "NIL" when the value is
/// null, empty or whitespace-only, and otherwise stores it exactly as given, untrimmed. For
/// example, a name of " " with a dept of "HR" gives name "NIL" and dept "HR". As a result, no
/// property is null right after construction, though the public setters can change that later.
/// </summary>
public class appraisee
{
    public appraisee(string name, string dept, string role, string joined, string lastpromoDate, string aBS, string lATE, string MED)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            this.name = "NIL";
        }
        else
        {
            this.name = name;
        }
        if (string.IsNullOrWhiteSpace(dept))
        {
            this.dept = "NIL";
        } else
        {
            this.dept = dept;
        }
        if (string.IsNullOrWhiteSpace(role))
            this.role = "NIL";
        else
            this.role = role;
        if (string.IsNullOrWhiteSpace(joined))
            this.joined = "NIL";
        else
            this.joined = joined;
        if (string.IsNullOrWhiteSpace(lastpromoDate))
            this.lastpromoDate = "NIL";
        else
            this.lastpromoDate = lastpromoDate;
        if (string.IsNullOrWhiteSpace(aBS))
            ABS = "NIL";
        else
            ABS = aBS;
        if (string.IsNullOrWhiteSpace(lATE))
            LATE = "NIL";
        else
            LATE = lATE;
        if (string.IsNullOrWhiteSpace(MED))
            this.MED = "NIL";
        else
            this.MED = MED;
    }

    public string name { get; set; }
    public string  dept { get; set; }
    public string role { get; set; }
    public string joined { get; set; }
    public string lastpromoDate { get; set; }
    public string ABS { get; set; }
    public string LATE { get; set; }
    public string MED { get; set; }
}
