/*
 * Checks the shipped data files in the test output folder. Questions.txt and Gradings.txt must
 * define form types 1 to 10, and the admin row seeded in AppraisalDB.sql must hold a password that
 * decrypts to 123.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PerformanceAppraisal;
using Xunit;

namespace PerformanceAppraisal.Tests
{
    public class DataFilesTests
    {
        static string Read(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));

        // AppraisalForm and ViewAppraisalForm look up the form's type in both files unconditionally
        [Fact]
        public void QuestionsAndGradingsCoverEveryFormType()
        {
            var questions = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<int, Categories>>>(Read("Questions.txt"));
            var gradings = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<int, grading>>>(Read("Gradings.txt"));
            for (int type = 1; type <= 10; type++)
            {
                Assert.NotEmpty(questions[type]);
                // Each weightage is split on dash, space, slash and comma, and every piece must
                // parse as an integer, so "10-20" passes while "10, 20" fails on the empty piece
                // between the comma and the space.
                foreach (Question option in questions[type].Values.SelectMany(c => c.questions.Values))
                    Assert.All(option.Weightage.Split(new char[] { '-', ' ', '/', ',' }), w => Convert.ToInt32(w));
                var grades = gradings[type];
                // Grade keys must run from 1 to Count without gaps, or the lookup throws.
                var scores = Enumerable.Range(1, grades.Count).Select(i => grades[i].score).ToList();
                // Scores may repeat but must never fall from one key to the next.
                Assert.Equal(scores.OrderBy(s => s), scores);
                Assert.Equal(100, scores.Last());
            }
        }

        // there is no way to create the first account: the seeded admin must pass login's check
        [Fact]
        public void SeededAdminLogsInWith123()
        {
            var admin = Regex.Match(Read("AppraisalDB.sql"), @"\('\d+', 'admin', \w+, 4, '([^']+)'\)");
            Assert.True(admin.Success);
            Assert.Equal("123", Encryption.Decrypt(admin.Groups[1].Value, Encryption.pass));
        }
    }
}
