/// <summary>
/// Pairs an integer score with a rating and a description string; the constructor stores all three
/// unchanged.
/// </summary>
public class grading
{
    public grading(int score, string rating, string description)
    {
        this.score = score;
        this.rating = rating;
        this.description = description;
    }

    public int score { get; set; }

    public string rating { get; set; }

    public string description { get; set; }
}
