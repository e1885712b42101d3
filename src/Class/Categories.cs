/*
 * Groups questions under a named parameter: each Categories pairs its Parameter string with an
 * int-keyed dictionary of Question objects, and each Question holds a description and Weightage
 * string.
 */
using System.Collections.Generic;

public class Categories
{
    public string Parameter { get; set; }

    /// <summary>
    /// Keys come from the caller; the constructor stores this dictionary reference as given.
    /// </summary>
    public Dictionary<int, Question> questions { get; set; }

    public Categories(string parameter, Dictionary<int, Question> questions)
    {
        Parameter = parameter;
        this.questions = questions;
    }
}

public class Question
{
    public string description { get; set; }

    public string Weightage { get; set; }

    public Question(string description, string weightage)
    {
        this.description = description;
        Weightage = weightage;
    }
}
