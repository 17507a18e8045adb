/*
 * Quiz question whose three values are set once by the constructor, with no setters, though the
 * answer list it holds can still be changed.
 */
using System.Collections.Generic;

namespace PrettySpeech.Common.DTO.Quiz
{
    public class WordQuizData
    {
        public WordQuizData(string question, List<string> variantsOfAnswers, string rightAnswer)
        {
            Question = question;
            VariantsOfAnswers = variantsOfAnswers;
            RightAnswer = rightAnswer;
        }

        public string Question { get; }

        public List<string> VariantsOfAnswers { get; }

        public string RightAnswer { get; }
    }
}
