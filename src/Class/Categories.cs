using System.Collections.Generic;

public class Categories
{
    public string Parameter { get; set; }

    public Dictionary<int, questione> questions { get; set; }

    public Categories(string parameter, Dictionary<int, questione> questions)
    {
        Parameter = parameter;
        this.questions = questions;
    }
}

public class questione
{
    public string description { get; set; }

    public string Weightage { get; set; }

    public questione(string description, string weightage)
    {
        this.description = description;
        Weightage = weightage;
    }
}
