/*
 * Wraps one question together with the player's answer to it, storing the answer in one of three
 * slots chosen by the question type. The SetAnswer overloads check that type and throw on a
 * mismatch, and range answers are rounded to the number of decimals in the correct value before
 * they are stored. UserAnswer, AnswerIsCorrect and AnswerIsSet read the slots back, while
 * CreateAnswer and CreateBattleAnswer copy them, with timing and score, into answer objects.
 * RangeFormat turns a range value into text for the current locale, reusing the same rounding.
 */
using System;
using System.Collections.Generic;
using App.Core.Model;
using System.Globalization;
using Ixsavik.Language;

namespace App.Core.ViewModel
{
    public class QuestionViewModel : ViewModelBase
    {
        public Question Model { get; set; }

        /// <summary>
        /// Only the slot that matches the question type is used: boolean for BOOLEAN, option for
        /// MULTIPLE and OPINION, and range for RANGE. A null slot means no answer of that kind has
        /// been given yet.
        /// </summary>
        protected bool? _answerBoolean { get; set; }
        protected Option _answerOption { get; set; }
        protected float? _answerRange { get; set; }

        /// <summary>
        /// Both values are set from outside and copied unchanged into the objects built by
        /// CreateAnswer and CreateBattleAnswer.
        /// </summary>
        public int AnswerDelay { get; set; }
        public int AnswerScore { get; set; }

        public int OpponentAnswerDelay { get; set; }
        public bool OpponentAnswerCorrect { get; set; }

        /// <summary>
        /// The decimal count is filled on the first RangeRound call and reused afterwards, and the
        /// culture is picked on the first RangeFormat call.
        /// </summary>
        private int? _roundToDecimals = null;
        private CultureInfo _formatCulture = null;

        public QuestionViewModel(Question question)
        {
            Model = question;
        }

        public bool IsOpinionQuestion
        {
            get { return Model.QuestionTypeHelper == QuestionTypeEnum.OPINION; }
        }

        public void SetAnswer(float rangeAnswer)
        {
            if (Model.QuestionTypeHelper != QuestionTypeEnum.RANGE) { throw new Exception("QuestionViewModel: Wrong answertype submited"); };
            // Storing the rounded value means AnswerIsCorrect compares the same number the player
            // sees. For example, with a correct value of 3.25, an input of 3.254 is stored as
            // 3.25.
            _answerRange = RangeRound(rangeAnswer);
        }

        public void SetAnswer(Option optionAnswer)
        {
            if (Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE || Model.QuestionTypeHelper == QuestionTypeEnum.OPINION)
            {
                _answerOption = optionAnswer;
            }
            else if (Model.QuestionTypeHelper == QuestionTypeEnum.BOOLEAN)
            {
                // Here a true/false question is answered through an option, and the option's
                // correctness is turned into the stored boolean. For example, with
                // Model.Boolean.Correct false, picking the correct option stores false and picking
                // the other option stores true.
                _answerBoolean = optionAnswer.IsCorrect ? Model.Boolean.Correct : !Model.Boolean.Correct;
            }
            else { throw new Exception("QuestionViewModel: Wrong answertype submited"); }
        }

        public void SetAnswer(bool booleanAnswer)
        {
            if (Model.QuestionTypeHelper != QuestionTypeEnum.BOOLEAN) { throw new Exception("QuestionViewModel: Wrong answertype submited"); };
            _answerBoolean = booleanAnswer;
        }

        public string UserAnswer
        {
            get
            {
                if (Model.QuestionTypeHelper == QuestionTypeEnum.BOOLEAN)
                {
                    // An unanswered question reads as the false text, because HasValue is checked
                    // first.
                    return _answerBoolean.HasValue && _answerBoolean.Value ? TogetherStrings.Localize("QuizTrue") : TogetherStrings.Localize("QuizFalse");
                }
                if (Model.QuestionTypeHelper == QuestionTypeEnum.RANGE)
                {
                    // A range answer must already be set, since Value is read directly. The number
                    // uses float's default ToString, not RangeFormat.
                    return _answerRange.Value.ToString();
                }
                if (Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE || Model.QuestionTypeHelper == QuestionTypeEnum.OPINION)
                {
                    // An option must be set before this is read.
                    return _answerOption.Name;
                }

                return "";
            }
        }

        public bool AnswerIsCorrect
        {
            get
            {
                if (Model.QuestionTypeHelper == QuestionTypeEnum.OPINION)
                {
                    // Opinion questions have no wrong answer, so they count as correct here;
                    // QuizViewModel leaves them out when scoring.
                    return true;
                }
                if (Model.QuestionTypeHelper == QuestionTypeEnum.BOOLEAN && Model.Boolean.Correct == _answerBoolean)
                {
                    return true;
                }
                // The bounds are inclusive, so a correct range of 10 to 20 accepts both 10 and 20.
                // An unset answer compares false and counts as incorrect.
                if (Model.QuestionTypeHelper == QuestionTypeEnum.RANGE && _answerRange >= Model.Range.Correct.Start && _answerRange <= Model.Range.Correct.End)
                {
                    return true;
                }
                if (Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE && _answerOption != null && _answerOption.IsCorrect)
                {
                    return true;
                }
                return false;
            }
        }

        public bool AnswerIsSet
        {
            get
            {
                // This is true as soon as any slot holds a value, whatever the question type.
                if (_answerOption == null && _answerRange == null)
                {
                    return _answerBoolean.HasValue;
                }
                return true;
            }
        }

        /// <summary>
        /// Uses the same mapping as CreateAnswer and adds the IsCorrect flag.
        /// </summary>
        public FightAnswer CreateBattleAnswer()
        {
            FightAnswer answer = new FightAnswer();

            answer.question = Model.Id;
            answer.delay_ms = AnswerDelay;
            answer.score = AnswerScore;
            answer.IsCorrect = AnswerIsCorrect;

            if (Model.QuestionTypeHelper == QuestionTypeEnum.BOOLEAN)
            {
                answer.answer_boolean = _answerBoolean;
            }
            if (Model.QuestionTypeHelper == QuestionTypeEnum.RANGE)
            {
                answer.answer_range = _answerRange;
            }
            // With no option chosen, answer_multiple keeps its default value.
            if (Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE && _answerOption != null)
            {
                answer.answer_multiple = _answerOption.Id;
            }
            if (Model.QuestionTypeHelper == QuestionTypeEnum.OPINION)
            {
                answer.answer_opinion = null;
                // A negative option Id is sent as no opinion, that is, as null.
                if (_answerOption != null && _answerOption.Id >= 0)
                {
                    answer.answer_opinion = _answerOption.Id;
                }
                answer.IsOpinion = true;
            }

            return answer;
        }

        public Answer CreateAnswer()
        {
            Answer answer = new Answer();

            answer.question = Model.Id;
            answer.delay_ms = AnswerDelay;
            answer.score = AnswerScore;

            if (Model.QuestionTypeHelper == QuestionTypeEnum.BOOLEAN)
            {
                answer.answer_boolean = _answerBoolean;
            }
            if (Model.QuestionTypeHelper == QuestionTypeEnum.RANGE)
            {
                answer.answer_range = _answerRange;
            }
            if (Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE && _answerOption != null)
            {
                answer.answer_multiple = _answerOption.Id;
            }
            if (Model.QuestionTypeHelper == QuestionTypeEnum.OPINION)
            {
                answer.answer_opinion = null;
                if (_answerOption != null && _answerOption.Id >= 0)
                {
                    answer.answer_opinion = _answerOption.Id;
                }
                answer.IsOpinion = true;
            }

            return answer;
        }

        /// <summary>
        /// The number of decimals comes from the correct value's default string form and is cached
        /// per question. For example, 3.25 gives 2 decimals and 1.5 rounded becomes 2 with
        /// AwayFromZero. The value is written with the invariant culture, whose separator is ".".
        /// </summary>
        public float RangeRound(float value)
        {
            // The cache is never reset, so the decimal count stays fixed for the lifetime of this
            // instance.
            if (_roundToDecimals == null)
            {
                _roundToDecimals = 0;
                // Without a correct value the count stays 0, and answers round to whole numbers.
                if (Model.Range.Correct != null)
                {
                    String correct = Model.Range.Correct.Value.ToString(CultureInfo.InvariantCulture);
                    if (correct.IndexOf(".", StringComparison.Ordinal) > -1)
                    {
                        // Counts the characters after the point, so "12.5" gives 1 and "12" keeps
                        // 0.
                        _roundToDecimals = correct.Substring(correct.IndexOf(".", StringComparison.Ordinal) + 1).Length;
                    }
                }
            }
            // The float is widened to double for Math.Round and then narrowed back to float.
            return (float)Math.Round(value, _roundToDecimals.Value, MidpointRounding.AwayFromZero);
        }

        public string RangeFormat(float value)
        {
            value = RangeRound(value);
            // The culture is taken once from Locale.Instance and reused, so a later change there
            // does not affect this instance.
            if (_formatCulture == null)
            {
                _formatCulture = Locale.Instance.CultureInfo;

                //formatting in german language not working
                if (_formatCulture.Name == "de")
                {
                    // Only the exact name "de" is replaced; regional German cultures are used as
                    // they are.
                    _formatCulture = CultureInfo.GetCultureInfo("de-CH");
                }
            }
            // The N format adds group separators and uses the computed number of decimals, so
            // 1234.5 with 1 decimal becomes "1,234.5" in English. RangeRound has already run
            // above, so the fallback to 0 only covers the nullable type.
            return string.Format(_formatCulture, "{0:N" + _roundToDecimals.GetValueOrDefault(0) + "}", value);
        }
    }
}
