/*
 * Converts a notification template into a CTC expression string, or rewrites it into the patched
 * IPE form, through three stages run in a fixed order. DoParse splits the text into typed
 * elements. Validate enforces which element may follow which, merging text and inserting '+'
 * joins. PrepareConversion attaches each function's quoted operand as its argument. The
 * constructor runs the CTC conversion at once and leaves the outcome in NotificationStringCTC,
 * ContainsHTML and Error, while GetPatchedNotificationString repeats the stages with the stored
 * configuration and renders through GetPatchedString. Each stage reports failure as a non-empty
 * message, and the first failure stops the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.Properties;

namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    ///     Converts an IPEmotion notification string to a lantavio notification string.
    /// </summary>
    public class NotificationConverter
    {
        /// <summary>
        ///     stores all signal ids and if they are active
        /// </summary>
        private readonly List<Tuple<string, bool>> _signals;

        /// <summary>
        /// Trigger ids paired with their active flag. Validate accepts a trigger function's operand
        /// only when an entry with exactly that id exists and its flag is set.
        /// </summary>
        private readonly List<Tuple<string, bool>> _triggers;
        /// <summary>
        /// Method ids with two flags: Item2 marks the method active and Item3 marks it as
        /// ringbuffer. The snapshot functions need both flags set, and the other method functions
        /// need only Item2.
        /// </summary>
        private readonly List<Tuple<string, bool, bool>> _methods;
        /// <summary>
        /// Project parameters. Validate accepts a PARAMETER_VALUE operand only when its name is a
        /// key here.
        /// </summary>
        private readonly Dictionary<string, string> _projParams;

        /// <summary>
        ///     Class to convert an IPEmotion notification string to a lantavio notification string.
        /// </summary>
        /// <param name="notificationString">IPEmotion notification string</param>
        /// <param name="signals">signals configuration</param>
        /// <param name="triggers">triggers configuration</param>
        /// <param name="methods">methods configuration</param>
        /// <param name="projParams">project parameters</param>
        public NotificationConverter(string notificationString,
            List<Tuple<string, bool>> signals,
            List<Tuple<string, bool>> triggers,
            List<Tuple<string, bool, bool>> methods,
            Dictionary<string, string> projParams)
        {
            // The fields must be assigned before the conversion call below, because ConvertToCTC
            // validates operands against them. The lists are stored as given, not copied, so later
            // changes by the caller are seen by GetPatchedNotificationString.
            NotificationStringIPE = notificationString;
            _signals = signals;
            _triggers = triggers;
            _methods = methods;
            _projParams = projParams;

            // Conversion runs eagerly. On failure Error holds the message and
            // NotificationStringCTC keeps its default null; on success Error is the empty string.
            // The input must not be null, since DoParse reads its Length directly. An empty input
            // yields an empty CTC string and no error.
            Error = ConvertToCTC();
        }

        /// <summary>
        ///     Class to convert an IPEmotion notification string to a lantavio notification string.
        ///     without parameters.
        /// </summary>
        /// <param name="notificationString">IPEmotion notification string</param>
        public NotificationConverter(string notificationString) : this(notificationString, null, null, null, null)
        {
        }

        /// <summary>
        ///     Patches IPE Notification string from version 18 to 20 in the correct notification string format.
        /// </summary>
        /// <param name="patchedNotificationString">Patched notification string on success, else the unchanged string.</param>
        /// <returns>Error message if patching failed.</returns>
        public string GetPatchedNotificationString(out string patchedNotificationString)
        {
            // Every failure message starts with this resource text, followed by a space and the
            // failing stage's own message. The out value is preset to the input, so a failed patch
            // hands back the string unchanged.
            string errorMsg =
                EldeLio.Configuration.Properties.Resources.InformationNotificationStringPatchingError;
            patchedNotificationString = NotificationStringIPE;

            List<NotificationElement> notificationElements;
            // Parsing and validation use the same input and the same stored lists as the
            // constructor did, so the outcome matches the constructor's unless those lists were
            // changed in the meantime.
            var result = DoParse(NotificationStringIPE, out notificationElements);
            if (!string.IsNullOrEmpty(result))
            {
                return errorMsg + " " + result;
            }

            List<NotificationElement> validatedElements;
            result = Validate(notificationElements, out validatedElements,
                _signals, _triggers, _methods, _projParams);
            if (!string.IsNullOrEmpty(result))
            {
                return errorMsg + " " + result;
            }

            List<NotificationElement> elementsForPatching;
            // With patching true, PARAMETER_VALUE stays a function element, so it is rendered back
            // as PARAMETER_VALUE("name") instead of the marker-wrapped text that the CTC path
            // produces.
            result = PrepareConversion(validatedElements, out elementsForPatching, true);
            if (!string.IsNullOrEmpty(result))
            {
                return errorMsg + " " + result;
            }

            // Example: input 'Temp: SIGNAL_VALUE("s1")' validates to the text 'Temp: ', a '+', and
            // SIGNAL_VALUE with argument s1. Concatenating their patched forms gives TEXT("Temp:
            // ") + SIGNAL_VALUE("s1").
            var patchedString = string.Empty;
            foreach (var element in elementsForPatching)
            {
                patchedString += element.GetPatchedString();
            }

            patchedNotificationString = patchedString;
            return string.Empty;
        }

        #region properties

        /// <summary>
        ///     IPEmotion notification string
        /// </summary>
        public string NotificationStringIPE { get; private set; }

        /// <summary>
        ///     Lantavio notification string
        /// </summary>
        public string NotificationStringCTC { get; private set; }

        /// <summary>
        ///     True if notification string contains HTML-tag/-s; false otherwise.
        /// </summary>
        public bool ContainsHTML { get; private set; }

        /// <summary>
        ///     Error message
        /// </summary>
        public string Error { get; private set; }

        #endregion

        #region private methods

        /// <summary>
        ///     Converts a IPE notification string to a CTC notification string.
        /// </summary>
        /// <returns>Error message or empty.</returns>
        private string ConvertToCTC()
        {
            List<NotificationElement> notificationElements;
            var result = DoParse(NotificationStringIPE, out notificationElements);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // This is checked on the raw parse output because Validate folds every HTML tag into a
            // text element, after which no element reports IsHtml. The flag is therefore set even
            // when validation later fails.
            ContainsHTML = notificationElements.Any(x => x.IsHtml());

            List<NotificationElement> validatedElements;
            result = Validate(notificationElements, out validatedElements,
                _signals, _triggers, _methods, _projParams);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            List<NotificationElement> elementsForConversion;
            result = PrepareConversion(validatedElements, out elementsForConversion);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // Elements render in order: text as a double-quoted literal, '+' as ' + ', and each
            // function through its format template filled with its operand's CTC form. For 'Temp:
            // SIGNAL_VALUE("s1")' this gives "Temp: ", then ' + ', then the operand's CTC form
            // followed by '.value'.
            var ctcString = string.Empty;
            foreach (var element in elementsForConversion)
            {
                ctcString += element.ConvertToCTC();
            }

            NotificationStringCTC = ctcString;
            return string.Empty;
        }

        /// <summary>
        /// Builds the render list from the flat validated list. Text, '+' and HTML elements pass
        /// through as they are. Each function takes the operands up to its closing bracket as its
        /// arguments, and brackets and operands disappear from the top level because they now live
        /// inside their function. With patching false, a PARAMETER_VALUE is rendered to CTC at once
        /// and stored as a text element instead. The method returns an error message, or an empty
        /// string on success.
        /// </summary>
        private static string PrepareConversion(IReadOnlyList<NotificationElement> validatedElements,
            out List<NotificationElement> elementsForConversion,
            bool patching = false)
        {
            elementsForConversion = new List<NotificationElement>();
            for (var i = 0; i < validatedElements.Count; i++)
            {
                var element = validatedElements[i];
                if (element.IsText() || element.IsAddOperator() || element.IsHtml())
                {
                    elementsForConversion.Add(element);
                    continue;
                }

                // Brackets and operands reached here are skipped. The inner loop below normally
                // has already consumed them for their function.
                if (!element.IsFunction())
                {
                    continue;
                }

                // Collects operands until the closing bracket. Validate's ordering rules leave
                // exactly the shape FUNC ( operand ), so this normally yields one argument.
                var args = new List<NotificationElement>();
                NotificationElement el;
                do
                {
                    // A function near the end with no closing bracket, as in an input ending
                    // 'SIGNAL_VALUE("s1"' or just 'SIGNAL_VALUE(', passes Validate, which does not
                    // check that the list ends complete. It is reported here as an invalid operand
                    // with an empty operand name.
                    if (i + 1 >= validatedElements.Count)
                    {
                        return GetErrorMessage(ValidationError.InvalidOperand, string.Empty, element.Text);
                    }

                    // The pre-increment advances the outer index too. After the closing bracket,
                    // the outer loop therefore resumes at the element after ')'.
                    el = validatedElements[++i];
                    if (el.IsOperand())
                    {
                        args.Add(el);
                    }
                } while (!el.IsBracketClose());

                element.SetArguments(args);

                // PARAMETER_VALUE's template is '{0}', so its CTC result is the operand's CTC
                // form. Every single quote in that result is replaced by PARAM_KEY_PRE_POST_FIX,
                // and the result is wrapped as a text element, so it is emitted inside a
                // double-quoted literal rather than as an expression.
                if (element is OperatorParameterValue && !patching)
                {
                    var elString = element.ConvertToCTC();
                    elString = elString.Replace("'", PARAM_KEY_PRE_POST_FIX);
                    elementsForConversion.Add(new TextElement(elString));
                    continue;
                }

                elementsForConversion.Add(element);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps an error kind to its localized resource text, formatting the resource with args for
        /// the kinds whose text takes arguments. InvalidQuotationMarksInText ignores args. None, or
        /// any unlisted kind, gives an empty string, which every caller treats as success.
        /// </summary>
        private static string GetErrorMessage(ValidationError errorType, params object[] args)
        {
            var message = string.Empty;
            switch (errorType)
            {
                case ValidationError.InvalidCharacterAtPosition:
                    message =
                        string.Format(
                            ScriptExpressionEditorResources.ValidationErrorIllegalCharacterXfoundAtIndexY,
                            args);
                    break;
                case ValidationError.InvalidQuotationMarksInText:
                    message = EldeLio.Configuration.Properties.Resources.WarningQuotationMarksNotAllowed;
                    break;
                // Callers pass the current element's text first and the text of the element it
                // follows second, and the resource placeholders consume them in that order.
                case ValidationError.InvalidFollowingElement:
                    message =
                        string.Format(ScriptExpressionEditorResources.ValidationErrorXcannotFollowY,
                            args);
                    break;
                // The args here are the operand text and the function keyword. PrepareConversion
                // passes an empty operand when a function has no closing bracket.
                case ValidationError.InvalidOperand:
                    message =
                        string.Format(ScriptExpressionEditorResources.ValidationErrorInvalidOperandXForFunctionY,
                            args);
                    break;
                case ValidationError.InactiveSignal:
                    message =
                        string.Format(ScriptExpressionEditorResources.ValidationErrorSignalIsInactive, args);
                    break;
                case ValidationError.InactiveTrigger:
                    message =
                        string.Format(ScriptExpressionEditorResources.ValidationErrorTriggerInactive, args);
                    break;
                case ValidationError.InactiveMethod:
                    message =
                        string.Format(ScriptExpressionEditorResources.ValidationErrorDatafileIsInactive, args);
                    break;
            }

            return message;
        }

        /// <summary>
        /// Checks the parsed sequence against a small grammar, looking only at the last element
        /// already accepted. A function must be followed by '(', '(' by an operand, an operand by
        /// ')', and ')' by text. Adjacent text and HTML are merged into one text element, and an
        /// OperatorAdd is inserted between text and a following function, and between ')' and
        /// following text. The first broken rule returns its message, and the output list then
        /// holds only the elements accepted up to that point.
        /// </summary>
        private static string Validate(IReadOnlyList<NotificationElement> elementsToValidate,
            out List<NotificationElement> validatedElements,
            List<Tuple<string, bool>> signals,
            List<Tuple<string, bool>> triggers,
            List<Tuple<string, bool, bool>> methods,
            Dictionary<string, string> projParams)
        {
            validatedElements = new List<NotificationElement>();
            for (var i = 0; i < elementsToValidate.Count; i++)
            {
                var currentElement = elementsToValidate[i];

                // Plain text may not contain a double quote. This also catches an operand whose
                // closing quote is missing, since the parser then emits the lone '"' as a
                // one-character text element.
                if (currentElement.IsText() && currentElement.Text.Contains("\""))
                {
                    return GetErrorMessage(ValidationError.InvalidQuotationMarksInText);
                }

                // The first element has no predecessor to check. The parser can only emit text,
                // HTML or a function keyword at position 0, because '(', ')' and '"' need a
                // preceding function, operand or bracket. An HTML tag here becomes a text element
                // so that later text and tags can be appended to it.
                if (i == 0)
                {
                    if (currentElement.IsHtml())
                    {
                        validatedElements.Add(new TextElement(currentElement));
                    }
                    else
                    {
                        validatedElements.Add(currentElement);
                    }

                    continue;
                }

                // Decisions use the last accepted element, which after merging may be a text
                // element built from many parsed characters rather than the previous parsed
                // element.
                var previousElement = validatedElements.Last();
                // Text followed by a function is joined with '+', so 'a SIGNAL_VALUE(...)' becomes
                // the text 'a ', a '+', and the function. Anything else after text is appended to
                // the same element, so 'ab<br>c' ends as a single text element.
                if (previousElement.IsText())
                {
                    if (currentElement.IsFunction())
                    {
                        //'+'
                        validatedElements.Add(new OperatorAdd());
                        validatedElements.Add(currentElement);
                    }
                    else
                    {
                        // current: TEXT, HTML, '('
                        var textElement = (TextElement) previousElement;
                        // The cast holds because only TextElement overrides IsText. Appending uses
                        // the current element's Text, which for an HTML tag is the tag with its
                        // double quotes already escaped.
                        textElement.AppendText(currentElement);
                    }
                }
                else if (previousElement.IsFunction())
                {
                    /*
                     * SIGNAL_VALUE('<SIGNALID>')
                     * TRIGGER_STATE('<TRIGNGERID>')
                     * METHOD_DATAFILES('<METHODID>')
                     * METHOD_SNAPSHOTS('<METHODID>')
                     */
                    if (currentElement.IsBracketOpen())
                    {
                        // A function keyword must be directly followed by '('. The parser emits
                        // '(' only in this position, so any other character arrives as text and is
                        // rejected below, as is a second keyword written straight after the first.
                        validatedElements.Add(currentElement);
                    }
                    else
                    {
                        return GetErrorMessage(ValidationError.InvalidFollowingElement,
                            currentElement.Text, previousElement.Text);
                    }
                }
                else if (previousElement.IsBracketOpen())
                {
                    /*
                     * SIGNAL_VALUE('<SIGNALID>')
                     * TRIGGER_STATE('<TRIGNGERID>')
                     * METHOD_DATAFILES('<METHODID>')
                     * METHOD_SNAPSHOTS('<METHODID>')
                     */
                    if (currentElement.IsOperand())
                    {
                        //if options parameter were not set to all parameter are valid
                        var optionsParamSet = signals != null || triggers != null || methods != null ||
                                              projParams != null;

                        // The operand is checked against the collection that matches the last
                        // function keyword accepted so far, which is the function this '(' belongs
                        // to. Each branch either accepts the operand and continues, returns an
                        // error, or falls through to the final InvalidOperand.
                        if (optionsParamSet && currentElement.IsOperand())
                        {
                            var functionElement =
                                validatedElements
                                    .Last(x => x.IsFunction()); //Last function --> 'SIGNAL_VALUE',.. etc.
                            if (functionElement.IsSignalFunction())
                            {
                                // Ids are compared with ordinal string equality, so case must
                                // match exactly. A found signal is accepted only if it is active.
                                // An id that is not found falls through the later checks, none of
                                // which match a signal function, and ends in InvalidOperand.
                                var signal = signals.Find(x => x.Item1 == currentElement.Text);
                                if (signal != null)
                                {
                                    if (signal.Item2)
                                    {
                                        validatedElements.Add(currentElement);
                                    }
                                    else
                                    {
                                        return GetErrorMessage(ValidationError.InactiveSignal, currentElement.Text,
                                            functionElement.Text);
                                    }

                                    continue;
                                }
                            }

                            if (functionElement.IsTriggerFunction())
                            {
                                // Triggers follow the same rule: found and active is accepted,
                                // found and inactive gives InactiveTrigger, and an id that is not
                                // found ends in InvalidOperand.
                                var trigger = triggers.Find(x => x.Item1 == currentElement.Text);
                                if (trigger != null)
                                {
                                    if (trigger.Item2)
                                    {
                                        validatedElements.Add(currentElement);
                                    }
                                    else
                                    {
                                        return GetErrorMessage(ValidationError.InactiveTrigger, currentElement.Text,
                                            functionElement.Text);
                                    }

                                    continue;
                                }
                            }

                            if (functionElement.IsMethodFunction())
                            {
                                var method = methods.Find(x => x.Item1 == currentElement.Text);
                                if (method != null)
                                {
                                    // METHOD_SNAPSHOTS, METHOD_SNAPSHOTFILES and
                                    // METHOD_SNAPSHOTSIZE need a method whose Item3 flag is set. A
                                    // method without that flag gives InvalidOperand even when it
                                    // is active, and one with the flag but inactive gives
                                    // InactiveMethod. The other method functions need only Item2.
                                    if (functionElement.IsRingbufferMethodFunction())
                                    {
                                        if (method.Item3) //is ringbuffer
                                        {
                                            if (method.Item2) //is active
                                            {
                                                validatedElements.Add(currentElement);
                                            }
                                            else
                                            {
                                                return GetErrorMessage(ValidationError.InactiveMethod,
                                                    currentElement.Text, functionElement.Text);
                                            }
                                        }
                                        else
                                        {
                                            return GetErrorMessage(ValidationError.InvalidOperand, currentElement.Text,
                                                functionElement.Text);
                                        }
                                    }
                                    else
                                    {
                                        if (method.Item2)
                                        {
                                            validatedElements.Add(currentElement);
                                        }
                                        else
                                        {
                                            return GetErrorMessage(ValidationError.InactiveMethod,
                                                currentElement.Text, functionElement.Text);
                                        }
                                    }

                                    continue;
                                }
                            }

                            if (functionElement.IsProjectParameterFunction())
                            {
                                // Only the presence of the key matters here. A name that is not a
                                // key falls through to InvalidOperand.
                                if (projParams.ContainsKey(currentElement.Text))
                                {
                                    validatedElements.Add(currentElement);
                                    continue;
                                }
                            }

                            // Reached when the operand was not found in the collection for its
                            // function, producing the 'invalid operand X for function Y' message.
                            return GetErrorMessage(ValidationError.InvalidOperand, currentElement.Text,
                                functionElement.Text);
                        }
                        else
                        {
                            // Without any configuration, every operand is accepted unchanged.
                            validatedElements.Add(currentElement);
                        }
                    }
                    else
                    {
                        //not valid; e.g.: TEXT( '+' );
                        return GetErrorMessage(ValidationError.InvalidFollowingElement, currentElement.Text,
                            previousElement.Text);
                    }
                }
                else if (previousElement.IsBracketClose())
                {
                    /*
                     * TEXT("QQQ")
                     * TEXT("QQQ" + TEXT("PPP"))
                     * TEXT('QQQ'SIGNAL_VALUE('UUU'))
                     */
                    if (currentElement.IsText())
                    {
                        //'+'
                        validatedElements.Add(new OperatorAdd());
                        // Together with the OperatorAdd added just before, text after ')' starts a
                        // new text element, so later characters merge into it rather than into the
                        // text before the function. A function directly after ')' is rejected, so
                        // two functions need text between them.
                        validatedElements.Add(currentElement);
                    }
                    else
                    {
                        //not valid; e.g.: TEXT('PPP')TEXT
                        return GetErrorMessage(ValidationError.InvalidFollowingElement, currentElement.Text,
                            previousElement.Text);
                    }
                }
                else if (previousElement.IsOperand())
                {
                    /* '(' + '"'
                     * TEXT("QQQ")
                     * SIGNAL_VALUE('RRR')
                     * TRIGGER_STATE('SSS')
                     * METHOD_DATAFILES('TTT')
                     */
                    if (currentElement.IsBracketClose())
                    {
                        // An operand must be followed by ')'. The parser emits ')' only after an
                        // operand, and operands only after '(', so this closes the FUNC ( operand
                        // ) group.
                        validatedElements.Add(currentElement);
                    }
                    else
                    {
                        //not valid; e.g.: TEXT("QQQ"c
                        return GetErrorMessage(ValidationError.InvalidFollowingElement, currentElement.Text,
                            previousElement.Text);
                    }
                }
                else
                {
                    //not valid
                    return GetErrorMessage(ValidationError.InvalidFollowingElement, currentElement.Text,
                        previousElement.Text);
                }
            }

            // An empty input reaches this point with an empty output list and no error.
            return string.Empty;
        }

        /// <summary>
        /// Splits the input by calling ParseNextElement on the unread suffix and advancing by the
        /// number of characters it reports as consumed. Each call consumes at least one character,
        /// so there are at most as many calls as the input has characters. Elements are appended in
        /// input order to the same list ParseNextElement reads, so its context checks see
        /// everything parsed so far.
        /// </summary>
        private static string DoParse(string notificationStringIPE, out List<NotificationElement> notificationElements)
        {
            notificationElements = new List<NotificationElement>();

            var currentPos = 0;
            var maxPos = notificationStringIPE.Length;

            while (currentPos < maxPos)
            {
                // On entry this holds how many characters remain. ParseNextElement overwrites it
                // with how many characters it consumed.
                var parsedStringLength = maxPos - currentPos;
                NotificationElement notificationElement;
                var validationError = ParseNextElement(notificationStringIPE.Substring(currentPos),
                    ref parsedStringLength,
                    out notificationElement, ref notificationElements);

                if (validationError != ValidationError.None)
                {
                    return GetErrorMessage(validationError, currentPos,
                        notificationStringIPE.Substring(currentPos, 1)); // error message
                }

                currentPos += parsedStringLength;
                if (notificationElement != null)
                {
                    notificationElements.Add(notificationElement);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Recognizes one element at the start of remainingStringIPE, using the last element of
        /// parsedElements as context. '(' counts only after a function, ')' only after an operand,
        /// a double-quoted operand only after '(', and an HTML tag only at the start or after text
        /// or HTML. Keywords are matched on exact uppercase characters and need no word boundary,
        /// so 'SIGNAL_VALUEX' yields SIGNAL_VALUE followed by the text 'X'. Any character not
        /// claimed by these rules becomes a one-character text element.
        /// </summary>
        private static ValidationError ParseNextElement(string remainingStringIPE,
            ref int remainingStringLength,
            out NotificationElement notificationElementIPE,
            ref List<NotificationElement> parsedElements)
        {
            // parsedCharCounter stays 0 while a keyword is being matched, so the offsets below are
            // positions in the remaining string, each bounds-checked before it is read. A match
            // then adds the keyword's full length, for example 12 for SIGNAL_VALUE.
            var parsedCharCounter = 0;
            notificationElementIPE = null;

            switch (remainingStringIPE[0])
            {
                case '(': //Open function bracket
                {
                    //only '(' following functions are valid,
                    if (parsedElements.Count > 0 && parsedElements.Last().IsFunction())
                    {
                        // A '(' anywhere else, as in '(note)', falls through to become literal
                        // text.
                        parsedCharCounter++;
                        notificationElementIPE = new OperatorBracketOpen();
                    }

                    break;
                }

                case ')': //Close function bracket
                {
                    //'close' is only allowed after text and not after functions
                    if (parsedElements.Count > 0 && parsedElements.Last().IsOperand())
                    {
                        // A ')' that does not follow an operand stays literal text.
                        parsedCharCounter++;
                        notificationElementIPE = new OperatorBracketClose();
                    }

                    break;
                }

                case '"': //Open/close function parameter or text
                {
                    //'"' is only allowed after '('
                    if (parsedElements.Count > 0 && parsedElements.Last().IsBracketOpen())
                    {
                        // Reads up to the next double quote with no escape handling, so an operand
                        // cannot contain '"'. Consumption covers both quotes: for '"s1"' the
                        // counter ends at 4 and the operand is s1.
                        parsedCharCounter++;
                        var startPos = parsedCharCounter;
                        // The buffer is as long as the whole remaining string, so an index of
                        // parsedCharCounter - startPos stays within it. Slots after the content
                        // stay '\0'.
                        var parsedStringIPE = new char[remainingStringLength];
                        // If no closing quote follows, no element is made here and the opening
                        // quote becomes one-character text, which Validate later rejects.
                        for (; parsedCharCounter < remainingStringLength; parsedCharCounter++)
                        {
                            var currentChar = remainingStringIPE[parsedCharCounter];
                            if (currentChar == '"')
                            {
                                //text/"functionparameter"("text") is closed
                                notificationElementIPE = new Operand(Helper.CharArrToString(parsedStringIPE, true));
                                parsedCharCounter++;
                                break;
                            }

                            //Build text to close character ('"')
                            parsedStringIPE[parsedCharCounter - startPos] = currentChar;
                        }
                    }

                    break;
                }

                case '<': //Open html tags
                {
                    //'<' is allowed only at start or after text/html
                    if (parsedElements.Count == 0 || parsedElements.Last().IsText() || parsedElements.Last().IsHtml())
                    {
                        // Reads up to the first '>' and keeps both angle brackets in the tag text,
                        // so '<br>' consumes 4 characters. Without a '>', the '<' becomes literal
                        // text, and a '<' after a function, bracket or operand is also left as
                        // text.
                        parsedCharCounter++;
                        var startPos = parsedCharCounter;
                        var parsedStringIPE =
                            new char[remainingStringLength];

                        for (; parsedCharCounter < remainingStringLength; parsedCharCounter++)
                        {
                            var currentChar =
                                remainingStringIPE[parsedCharCounter];
                            if (currentChar.Equals('>'))
                            {
                                //'<' and '>' are chars must be included
                                string tagIPE = $"<{Helper.CharArrToString(parsedStringIPE, true)}>";
                                notificationElementIPE = new HtmlTag(tagIPE);
                                parsedCharCounter++;
                                break;
                            }

                            //Build text to close character ('>')
                            parsedStringIPE[parsedCharCounter - startPos] = currentChar;
                        }
                    }

                    break;
                }

                /*
                * METHOD_DATAFILES("<METHODID>")
                * METHOD_DATASIZE("<METHODID>")
                * METHOD_SNAPSHOTFILES("<METHODID>")
                * METHOD_SNAPSHOTS("<METHODID>")
                * METHOD_SNAPSHOTSIZE("<METHODID>")
                * METHOD_PRETIME("<METHODID>")
                * METHOD_POSTTIME("<METHODID>")
                * METHOD_STATE("<METHODID>")
                */
                case 'M':
                {
                    // Requires 'METHOD_' and then branches on the next character: D for DATAFILES
                    // or DATASIZE, P for POSTTIME or PRETIME, and S for the snapshot functions or
                    // STATE. A partial match leaves the element null, so only the 'M' is consumed
                    // as text and scanning resumes at the next character.
                    if (parsedCharCounter + 1 < remainingStringLength && remainingStringIPE[parsedCharCounter + 1] == 'E'
                        && parsedCharCounter + 2 < remainingStringLength && remainingStringIPE[parsedCharCounter + 2] == 'T'
                        && parsedCharCounter + 3 < remainingStringLength && remainingStringIPE[parsedCharCounter + 3] == 'H'
                        && parsedCharCounter + 4 < remainingStringLength && remainingStringIPE[parsedCharCounter + 4] == 'O'
                        && parsedCharCounter + 5 < remainingStringLength && remainingStringIPE[parsedCharCounter + 5] == 'D'
                        && parsedCharCounter + 6 < remainingStringLength && remainingStringIPE[parsedCharCounter + 6] == '_')
                    {
                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'D')
                        {
                            if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'A'
                                && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'T'
                                && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'A')
                            {
                                if (parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'F')
                                {
                                    if (parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'I'
                                        && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'L'
                                        && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'E'
                                        && parsedCharCounter + 15 < remainingStringLength && remainingStringIPE[parsedCharCounter + 15] == 'S')
                                    {
                                        parsedCharCounter += 16;
                                        notificationElementIPE = new OperatorMethodDatafiles();
                                        break;
                                    }
                                }
                                else if (parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'S'
                                    && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'I'
                                    && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'Z'
                                    && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'E')
                                {
                                    parsedCharCounter += 15;
                                    notificationElementIPE = new OperatorMethodDatasize();
                                    break;
                                }
                            }
                        }
                        else if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'P')
                        {
                            if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'O'
                                && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'S'
                                && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'T'
                                && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'T'
                                && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'I'
                                && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'M'
                                && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'E')
                            {
                                parsedCharCounter += 15;
                                notificationElementIPE = new OperatorMethodPosttime();
                                break;
                            }

                            if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'R'
                                && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'E'
                                && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'T'
                                && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'I'
                                && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'M'
                                && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'E')
                            {
                                parsedCharCounter += 14;
                                notificationElementIPE = new OperatorMethodPretime();
                                break;
                            }
                        }
                        else if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'S')
                        {
                            /*
                             * METHOD_SNAPSHOTFILES("<METHODID>")
                             * METHOD_SNAPSHOTS("<METHODID>")
                             * METHOD_SNAPSHOTSIZE("<METHODID>")
                             */
                            if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'N')
                            {
                                if (parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'A'
                                    && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'P'
                                    && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'S'
                                    && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'H'
                                    && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'O'
                                    && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'T')
                                {
                                    // METHOD_SNAPSHOTFILES("<METHODID>")
                                    if (parsedCharCounter + 15 < remainingStringLength && remainingStringIPE[parsedCharCounter + 15] == 'F'
                                        && parsedCharCounter + 16 < remainingStringLength && remainingStringIPE[parsedCharCounter + 16] == 'I'
                                        && parsedCharCounter + 17 < remainingStringLength && remainingStringIPE[parsedCharCounter + 17] == 'L'
                                        && parsedCharCounter + 18 < remainingStringLength && remainingStringIPE[parsedCharCounter + 18] == 'E'
                                        && parsedCharCounter + 19 < remainingStringLength && remainingStringIPE[parsedCharCounter + 19] == 'S')
                                    {
                                        parsedCharCounter += 20;
                                        notificationElementIPE = new OperatorMethodSnapshotfiles();
                                        break;
                                    }

                                    // After 'METHOD_SNAPSHOT', 'FILES' gives SNAPSHOTFILES, 'SIZE'
                                    // gives SNAPSHOTSIZE (19 characters), and 'S' followed by
                                    // anything other than 'I' gives SNAPSHOTS (16 characters).
                                    // 'SI' not followed by 'ZE', as in 'METHOD_SNAPSHOTSIT',
                                    // leaves the element null, so only the 'M' becomes text.
                                    if (parsedCharCounter + 15 < remainingStringLength && remainingStringIPE[parsedCharCounter + 15] == 'S')
                                    {
                                        // METHOD_SNAPSHOTSIZE("<METHODID>")
                                        if (parsedCharCounter + 16 < remainingStringLength && remainingStringIPE[parsedCharCounter + 16] == 'I')
                                        {
                                            if (parsedCharCounter + 17 < remainingStringLength && remainingStringIPE[parsedCharCounter + 17] == 'Z'
                                                && parsedCharCounter + 18 < remainingStringLength && remainingStringIPE[parsedCharCounter + 18] == 'E')
                                            {
                                                parsedCharCounter += 19;
                                                notificationElementIPE = new OperatorMethodSnapshotsize();
                                            }

                                            break;
                                        }

                                        // METHOD_SNAPSHOTS("<METHODID>")
                                        parsedCharCounter += 16;
                                        notificationElementIPE = new OperatorMethodSnapshots();
                                        break;
                                    }
                                }
                            }
                            else if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'T'
                                && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'A'
                                && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'T'
                                && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'E')
                            {
                                // 'METHOD_STATE' is 12 characters. Its S branch is taken only when
                                // the character after 'METHOD_S' is 'T', because 'N' leads to the
                                // snapshot checks above.
                                parsedCharCounter += 12;
                                notificationElementIPE = new OperatorMethodState();
                                break;
                            }
                        }
                    }

                    break;
                }

                    /*
                     * PARAMETER_VALUE('<PARAMETERID>')
                     */
                case 'P':
                {
                    // method with 15 characters
                    if (parsedCharCounter + 1 < remainingStringLength && remainingStringIPE[parsedCharCounter + 1] == 'A'
                        && parsedCharCounter + 2 < remainingStringLength && remainingStringIPE[parsedCharCounter + 2] == 'R'
                        && parsedCharCounter + 3 < remainingStringLength && remainingStringIPE[parsedCharCounter + 3] == 'A'
                        && parsedCharCounter + 4 < remainingStringLength && remainingStringIPE[parsedCharCounter + 4] == 'M'
                        && parsedCharCounter + 5 < remainingStringLength && remainingStringIPE[parsedCharCounter + 5] == 'E'
                        && parsedCharCounter + 6 < remainingStringLength && remainingStringIPE[parsedCharCounter + 6] == 'T'
                        && parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'E'
                        && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'R'
                        && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == '_'
                        && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'V'
                        && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'A'
                        && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'L'
                        && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'U'
                        && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'E')
                    {
                        parsedCharCounter += 15;
                        notificationElementIPE = new OperatorParameterValue();
                        break;
                    }

                    /*
                     * if no method matches then handle it like a other symbol
                     */
                    break;
                }

                    /*
                     * SIGNAL_VALUE('<SIGNALID>')
                     * SIGNAL_NAME('<SIGNALID>')
                     * SIGNAL_UNIT('<SIGNALID>')
                     * SIGNAL_OFFSET('<SIGNALID>')
                     * SIGNAL_RAW('<SIGNALID>')
                     * SIGNAL_SCALE('<SIGNALID>')
                     */
                case 'S':
                {
                    // chars SIGNAL_
                    if (parsedCharCounter + 1 < remainingStringLength && remainingStringIPE[parsedCharCounter + 1] == 'I'
                        && parsedCharCounter + 2 < remainingStringLength && remainingStringIPE[parsedCharCounter + 2] == 'G'
                        && parsedCharCounter + 3 < remainingStringLength && remainingStringIPE[parsedCharCounter + 3] == 'N'
                        && parsedCharCounter + 4 < remainingStringLength && remainingStringIPE[parsedCharCounter + 4] == 'A'
                        && parsedCharCounter + 5 < remainingStringLength && remainingStringIPE[parsedCharCounter + 5] == 'L'
                        && parsedCharCounter + 6 < remainingStringLength && remainingStringIPE[parsedCharCounter + 6] == '_')
                    {
                        // The SIGNAL_ suffixes are tried one at a time. Each begins with a
                        // different letter (N, O, R, S, U, V), so at most one can match.
                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'N'
                            && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'A'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'M'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'E')
                        {
                            parsedCharCounter += 11;
                            notificationElementIPE = new OperatorSignalName();
                            break;
                        }

                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'O'
                            && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'F'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'F'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'S'
                            && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'E'
                            && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'T')
                        {
                            parsedCharCounter += 13;
                            notificationElementIPE = new OperatorSignalOffset();
                            break;
                        }

                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'R'
                            && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'A'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'W')
                        {
                            parsedCharCounter += 10;
                            notificationElementIPE = new OperatorSignalRaw();
                            break;
                        }

                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'S'
                            && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'C'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'A'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'L'
                            && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'E')
                        {
                            parsedCharCounter += 12;
                            notificationElementIPE = new OperatorSignalScale();
                            break;
                        }

                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'U'
                            && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'N'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'I'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'T')

                        {
                            parsedCharCounter += 11;
                            notificationElementIPE = new OperatorSignalUnit();
                            break;
                        }

                        if (parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == 'V'
                            && parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'A'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'L'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'U'
                            && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'E')
                        {
                            parsedCharCounter += 12;
                            notificationElementIPE = new OperatorSignalValue();
                            break;
                        }
                    }

                    /*
                    * if no function matches then handle it like a other symbol
                    */
                    break;
                }

                    /*
                     * TRIGGER_STATE('<TRIGNGERID>')
                     * TRIGGER_PRETIME('<TRIGNGERID>')
                     * TRIGGER_POSTTIME('<TRIGNGERID>')
                     * TRIGGER_COUNT('<TRIGNGERID>')
                     * TRIGGER_LEVEL('<TRIGNGERID>')
                     */
                case 'T':
                {
                    // chars TRIGGER_
                    if (parsedCharCounter + 1 < remainingStringLength && remainingStringIPE[parsedCharCounter + 1] == 'R'
                        && parsedCharCounter + 2 < remainingStringLength && remainingStringIPE[parsedCharCounter + 2] == 'I'
                        && parsedCharCounter + 3 < remainingStringLength && remainingStringIPE[parsedCharCounter + 3] == 'G'
                        && parsedCharCounter + 4 < remainingStringLength && remainingStringIPE[parsedCharCounter + 4] == 'G'
                        && parsedCharCounter + 5 < remainingStringLength && remainingStringIPE[parsedCharCounter + 5] == 'E'
                        && parsedCharCounter + 6 < remainingStringLength && remainingStringIPE[parsedCharCounter + 6] == 'R'
                        && parsedCharCounter + 7 < remainingStringLength && remainingStringIPE[parsedCharCounter + 7] == '_')
                    {
                        /*
                         * TRIGGER_COUNT
                         */
                        if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'C'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'O'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'U'
                            && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'N'
                            && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'T')
                        {
                            // The suffixes after 'TRIGGER_' begin with C, L, P or S. COUNT and
                            // LEVEL both make a 13-character keyword.
                            parsedCharCounter += 13;
                            notificationElementIPE = new OperatorTriggerCount();
                            break;
                        }

                        /*
                         * TRIGGER_LEVEL
                         */
                        if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'L'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'E'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'V'
                            && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'E'
                            && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'L')
                        {
                            parsedCharCounter += 13;
                            notificationElementIPE = new OperatorTriggerLevel();
                            break;
                        }

                        /*
                         * TRIGGER_POSTTIME
                         * TRIGGER_PRETIME
                         */
                        if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'P')
                        {
                            // P is shared by POSTTIME (16 characters in total) and PRETIME (15),
                            // and the letter after it decides which one is tried.
                            if (parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'O'
                                && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'S'
                                && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'T'
                                && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'T'
                                && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'I'
                                && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'M'
                                && parsedCharCounter + 15 < remainingStringLength && remainingStringIPE[parsedCharCounter + 15] == 'E')
                            {
                                parsedCharCounter += 16;
                                notificationElementIPE = new OperatorTriggerPosttime();
                                break;
                            }

                            if (parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'R'
                                && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'E'
                                && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'T'
                                && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'I'
                                && parsedCharCounter + 13 < remainingStringLength && remainingStringIPE[parsedCharCounter + 13] == 'M'
                                && parsedCharCounter + 14 < remainingStringLength && remainingStringIPE[parsedCharCounter + 14] == 'E')
                            {
                                parsedCharCounter += 15;
                                notificationElementIPE = new OperatorTriggerPretime();
                                break;
                            }
                        }

                        /*
                         * TRIGGER_STATE
                         */
                        if (parsedCharCounter + 8 < remainingStringLength && remainingStringIPE[parsedCharCounter + 8] == 'S'
                            && parsedCharCounter + 9 < remainingStringLength && remainingStringIPE[parsedCharCounter + 9] == 'T'
                            && parsedCharCounter + 10 < remainingStringLength && remainingStringIPE[parsedCharCounter + 10] == 'A'
                            && parsedCharCounter + 11 < remainingStringLength && remainingStringIPE[parsedCharCounter + 11] == 'T'
                            && parsedCharCounter + 12 < remainingStringLength && remainingStringIPE[parsedCharCounter + 12] == 'E')
                        {
                            parsedCharCounter += 13;
                            notificationElementIPE = new OperatorTriggerState();
                            break;
                        }
                    }

                    /*
                     * if no function matches then handle it like a other symbol
                     */
                    break;
                }
            }

            //in all other cases
            if (notificationElementIPE == null)
            {
                // Fallback for every character that no rule claimed, including a keyword prefix
                // that did not complete. Exactly one character is consumed, and the text element
                // escapes a single quote as \'.
                parsedCharCounter = 1;
                var currentChar = remainingStringIPE[0];

                notificationElementIPE = new TextElement(currentChar.ToString());
            }

            // Reports the consumed count back to DoParse through the ref parameter. It is at least
            // 1 on every path.
            remainingStringLength = parsedCharCounter;

            return ValidationError.None;
        }

        /// <summary>
        /// Base class of every parsed element. Each element holds a CTC string (_ctc), which for
        /// functions is a string.Format template, and an IPE string (_ipe) exposed as Text. The
        /// Is... queries default to false, and each subclass overrides the ones that describe it.
        /// The parser, Validate and PrepareConversion branch on these queries, and
        /// PrepareConversion additionally checks for the concrete type OperatorParameterValue.
        /// </summary>
        private class NotificationElement
        {
            protected string _ipe;
            protected string _ctc;

            /// <summary>
            /// Function arguments. The list is empty until PrepareConversion calls SetArguments,
            /// and a non-empty list is what makes the element render as a function.
            /// </summary>
            protected List<NotificationElement> _childElements;

            private NotificationElement()
            {
                _childElements = new List<NotificationElement>();
            }

            protected NotificationElement(string ctcString, string ipeString = null) : this()
            {
                _ctc = ctcString;
                // The IPE text falls back to the CTC text when null or empty is given. This lets
                // brackets pass '(' or ')' as IPE text over an empty CTC string and still show a
                // readable Text in error messages. An operand with an empty name gets its CTC form
                // as Text.
                _ipe = string.IsNullOrEmpty(ipeString) ? _ctc : ipeString;
            }

            public virtual bool IsText()
            {
                return false;
            }

            public virtual bool IsHtml()
            {
                return false;
            }

            public virtual bool IsOperator()
            {
                return false;
            }

            public virtual bool IsOperand()
            {
                return false;
            }

            public virtual bool IsBracketOpen()
            {
                return false;
            }

            public virtual bool IsBracketClose()
            {
                return false;
            }

            public virtual bool IsFunction()
            {
                return false;
            }

            public virtual bool IsSignalFunction()
            {
                return false;
            }

            public virtual bool IsTriggerFunction()
            {
                return false;
            }

            public virtual bool IsMethodFunction()
            {
                return false;
            }

            public virtual bool IsRingbufferMethodFunction()
            {
                return false;
            }

            public virtual bool IsProjectParameterFunction()
            {
                return false;
            }

            public virtual bool IsAddOperator()
            {
                return false;
            }

            /// <summary>
            /// Function elements override this to return 1, the single operand they wrap.
            /// </summary>
            public virtual int IncludesArguments()
            {
                return 0;
            }

            /// <summary>
            /// True once SetArguments has supplied a non-empty list. It decides between leaf and
            /// function rendering in both output methods.
            /// </summary>
            public bool IsParentElement()
            {
                return _childElements.Count > 0;
            }

            /// <summary>
            /// Replaces the child list with the caller's list rather than copying it.
            /// PrepareConversion builds a fresh list for each function.
            /// </summary>
            public void SetArguments(List<NotificationElement> args)
            {
                _childElements = args;
            }

            public string Text
            {
                get { return _ipe; }
            }

            /// <summary>
            /// Leaf elements return their CTC string. A function formats its template with each
            /// argument's CTC form, so SIGNAL_UNIT with operand s1 yields the operand's CTC form
            /// followed by '.unit'. Every template in this class uses only the {0} placeholder.
            /// </summary>
            public virtual string ConvertToCTC()
            {
                if (!IsParentElement())
                {
                    return _ctc;
                }

                var childElementsAsText = new List<string>();
                foreach (var childElement in _childElements)
                {
                    childElementsAsText.Add(childElement.ConvertToCTC());
                }

                return string.Format(_ctc, childElementsAsText.ToArray());
            }

            /// <summary>
            /// Renders the IPE-style form used by GetPatchedNotificationString: text as
            /// TEXT("..."), '+' as ' + ', a leaf as its Text, and a function as KEYWORD("operand"),
            /// using only the first argument. Text is written as stored, so single quotes keep
            /// their \' escaping and double quotes from merged HTML keep their backslash.
            /// </summary>
            public string GetPatchedString()
            {
                if (IsText())
                {
                    return $"TEXT(\"{Text}\")";
                }

                if (IsAddOperator())
                {
                    return " + ";
                }

                if (!IsParentElement())
                {
                    return Text;
                }

                return $"{Text}(\"{_childElements[0].GetPatchedString()}\")";
            }
        }

        /// <summary>
        /// Literal text. Built from a string, it escapes single quotes as \'. Built from another
        /// element, it takes that element's Text as it is, which is how a leading HTML tag becomes
        /// text.
        /// </summary>
        private class TextElement : NotificationElement
        {
            public TextElement(string text) : base(GetEscapedCtcText(text))
            {
            }

            public TextElement(NotificationElement element) : base(element.Text)
            {
            }

            public override bool IsText()
            {
                return true;
            }

            /// <summary>
            /// Appends the other element's Text to the CTC string and keeps Text equal to it, so
            /// merged text renders and patches from the same characters.
            /// </summary>
            public void AppendText(NotificationElement element)
            {
                _ctc += element.Text;
                _ipe = _ctc;
            }

            private static string GetEscapedCtcText(string unescapedStr)
            {
                return unescapedStr.Replace("'", @"\'");
            }

            /// <summary>
            /// Emitted as a double-quoted literal, so the text 'Temp: ' becomes "Temp: ".
            /// </summary>
            public override string ConvertToCTC()
            {
                return string.Format("\"{0}\"", _ctc);
            }
        }

        /// <summary>
        /// An HTML tag including its angle brackets, with each double quote escaped as \" before it
        /// is stored. For example, &lt;a href="x"&gt; is held with a backslash before both quotes,
        /// and Validate later merges it into text in that form.
        /// </summary>
        private class HtmlTag : NotificationElement
        {
            public HtmlTag(string text) : base(GetEscapedCtcText(text))
            {
            }

            private static string GetEscapedCtcText(string unescapedStr)
            {
                return unescapedStr.Replace("\"", @"\""");
            }

            public override bool IsHtml()
            {
                return true;
            }
        }

        private class BaseOperator : NotificationElement
        {
            protected BaseOperator(string ctcString, string ipeString = null) : base(ctcString, ipeString)
            {
            }

            public override bool IsOperator()
            {
                return true;
            }
        }

        /// <summary>
        /// The join that Validate inserts between text and a function. It renders as ' + ' in both
        /// CTC and patched output.
        /// </summary>
        private class OperatorAdd : BaseOperator
        {
            public OperatorAdd() : base("+")
            {
            }

            public override bool IsAddOperator()
            {
                return true;
            }

            public override string ConvertToCTC()
            {
                return string.Format(" {0} ", _ctc);
            }
        }

        /// <summary>
        /// Brackets have empty CTC text and are never rendered, because PrepareConversion consumes
        /// them while collecting a function's argument. Their IPE text '(' or ')' serves the error
        /// messages.
        /// </summary>
        private class OperatorBracketOpen : BaseOperator
        {
            public OperatorBracketOpen() : base(string.Empty, "(")
            {
            }

            public override bool IsBracketOpen()
            {
                return true;
            }
        }

        private class OperatorBracketClose : BaseOperator
        {
            public OperatorBracketClose() : base(string.Empty, ")")
            {
            }

            public override bool IsBracketClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Function keywords. _ctc is a format template filled with the argument's CTC form, and
        /// _ipe is the keyword itself, used for patched output and error messages.
        /// </summary>
        private class BaseFunction : NotificationElement
        {
            protected BaseFunction(string ctcString, string ipeString) : base(ctcString, ipeString)
            {
            }

            public override bool IsFunction()
            {
                return true;
            }

            public override int IncludesArguments()
            {
                return 1; // encapsulated text as string
            }
        }

        /// <summary>
        /// Signal functions have their operand checked against the signal list in Validate.
        /// </summary>
        private class OperatorSignalFunction : BaseFunction
        {
            protected OperatorSignalFunction(string ctcString, string ipeString) : base(ctcString, ipeString)
            {
            }

            public override bool IsSignalFunction()
            {
                return true;
            }
        }

        /// <summary>
        /// Trigger functions have their operand checked against the trigger list in Validate.
        /// </summary>
        private class OperatorTriggerFunction : BaseFunction
        {
            protected OperatorTriggerFunction(string ctcString, string ipeString) : base(ctcString, ipeString)
            {
            }

            public override bool IsTriggerFunction()
            {
                return true;
            }
        }

        /// <summary>
        /// Method functions have their operand checked against the method list in Validate, with
        /// extra rules for the ringbuffer ones.
        /// </summary>
        private class OperatorMethodFunction : BaseFunction
        {
            protected OperatorMethodFunction(string ctcString, string ipeString) : base(ctcString, ipeString)
            {
            }

            public override bool IsMethodFunction()
            {
                return true;
            }
        }

        /// <summary>
        /// Parameter functions have their operand checked against the project parameter keys in
        /// Validate.
        /// </summary>
        private class OperatorParameterFunction : BaseFunction
        {
            protected OperatorParameterFunction(string ctcString, string ipeString) : base(ctcString, ipeString)
            {
            }

            public override bool IsProjectParameterFunction()
            {
                return true;
            }
        }

        /*
        * SIGNAL_VALUE('<SIGNALID>')
        */
        private class OperatorSignalValue : OperatorSignalFunction
        {
            /// <summary>
            /// SIGNAL_VALUE("s1") renders as the CTC form of s1 followed by '.value'.
            /// </summary>
            public OperatorSignalValue() : base("{0}.value", "SIGNAL_VALUE")
            {
            }
        }

        /*
        * SIGNAL_UNIT('<SIGNALID>')
        */
        private class OperatorSignalUnit : OperatorSignalFunction
        {
            public OperatorSignalUnit() : base("{0}.unit", "SIGNAL_UNIT")
            {
            }
        }

        /*
        * SIGNAL_RAW('<SIGNALID>')
        */
        private class OperatorSignalRaw : OperatorSignalFunction
        {
            public OperatorSignalRaw() : base("{0}.raw", "SIGNAL_RAW")
            {
            }
        }

        /*
        * SIGNAL_NAME('<SIGNALID>')
        */
        private class OperatorSignalName : OperatorSignalFunction
        {
            public OperatorSignalName() : base("{0}.name", "SIGNAL_NAME")
            {
            }
        }


        /*
        * SIGNAL_SCALE('<SIGNALID>')
        */
        private class OperatorSignalScale : OperatorSignalFunction
        {
            public OperatorSignalScale() : base("{0}.scale", "SIGNAL_SCALE")
            {
            }
        }

        /*
        * SIGNAL_OFFSET('<SIGNALID>')
        */
        private class OperatorSignalOffset : OperatorSignalFunction
        {
            public OperatorSignalOffset() : base("{0}.offset", "SIGNAL_OFFSET")
            {
            }
        }

        /*
        * TRIGGER_STATE('<TRIGNGERID>')
        */
        private class OperatorTriggerState : OperatorTriggerFunction
        {
            /// <summary>
            /// Trigger state renders as the bare operand, with no suffix.
            /// </summary>
            public OperatorTriggerState() : base("{0}", "TRIGGER_STATE")
            {
            }
        }

        /*
        * TRIGGER_LEVEL('<TRIGNGERID>')
        */
        private class OperatorTriggerLevel : OperatorTriggerFunction
        {
            public OperatorTriggerLevel() : base("{0}.level", "TRIGGER_LEVEL")
            {
            }
        }

        /*
        * TRIGGER_PRETIME('<TRIGNGERID>')
        */
        private class OperatorTriggerPretime : OperatorTriggerFunction
        {
            public OperatorTriggerPretime() : base("{0}.pre", "TRIGGER_PRETIME")
            {
            }
        }

        /*
        * TRIGGER_POSTTIME('<TRIGNGERID>')
        */
        private class OperatorTriggerPosttime : OperatorTriggerFunction
        {
            public OperatorTriggerPosttime() : base("{0}.post", "TRIGGER_POSTTIME")
            {
            }
        }

        /*
        * TRIGGER_COUNT('<TRIGNGERID>')
        */
        private class OperatorTriggerCount : OperatorTriggerFunction
        {
            public OperatorTriggerCount() : base("{0}.count", "TRIGGER_COUNT")
            {
            }
        }

        /*
         * METHOD_STATE("<METHODID>")
         */
        private class OperatorMethodState : OperatorMethodFunction
        {
            /// <summary>
            /// Method state, like trigger state, renders as the bare operand.
            /// </summary>
            public OperatorMethodState() : base("{0}", "METHOD_STATE")
            {
            }
        }

        /*
        * METHOD_PRETIME("<METHODID>")
        */
        private class OperatorMethodPretime : OperatorMethodFunction
        {
            public OperatorMethodPretime() : base("{0}.pre", "METHOD_PRETIME")
            {
            }
        }

        /*
        * METHOD_POSTTIME("<METHODID>")
        */
        private class OperatorMethodPosttime : OperatorMethodFunction
        {
            public OperatorMethodPosttime() : base("{0}.post", "METHOD_POSTTIME")
            {
            }
        }

        /*
        * METHOD_DATAFILES("<METHODID>")
        */
        private class OperatorMethodDatafiles : OperatorMethodFunction
        {
            public OperatorMethodDatafiles() : base("{0}.datafiles", "METHOD_DATAFILES")
            {
            }
        }

        /*
        * METHOD_DATASIZE("<METHODID>")
        */
        private class OperatorMethodDatasize : OperatorMethodFunction
        {
            public OperatorMethodDatasize() : base("{0}.datasize", "METHOD_DATASIZE")
            {
            }
        }

        /*
        * METHOD_SNAPSHOTS("<METHODID>")
        */
        private class OperatorMethodSnapshots : OperatorMethodFunction
        {
            public OperatorMethodSnapshots() : base("{0}.snapshots", "METHOD_SNAPSHOTS")
            {
            }

            /// <summary>
            /// Makes Validate require a method whose Item3 flag is set, in addition to the active
            /// flag.
            /// </summary>
            public override bool IsRingbufferMethodFunction()
            {
                return true;
            }
        }

        /*
        * METHOD_SNAPSHOTFILES("<METHODID>")
        */
        private class OperatorMethodSnapshotfiles : OperatorMethodFunction
        {
            public OperatorMethodSnapshotfiles() : base("{0}.snapshotfiles", "METHOD_SNAPSHOTFILES")
            {
            }

            public override bool IsRingbufferMethodFunction()
            {
                return true;
            }
        }

        /*
        * METHOD_SNAPSHOTSIZE("<METHODID>")
        */
        private class OperatorMethodSnapshotsize : OperatorMethodFunction
        {
            public OperatorMethodSnapshotsize() : base("{0}.snapshotsize", "METHOD_SNAPSHOTSIZE")
            {
            }

            public override bool IsRingbufferMethodFunction()
            {
                return true;
            }
        }

        /*
        * PARAMETER_VALUE('<PARAMETERID>')
        */
        private class OperatorParameterValue : OperatorParameterFunction
        {
            /// <summary>
            /// Renders as the bare operand. With patching off, PrepareConversion then replaces its
            /// single quotes with PARAM_KEY_PRE_POST_FIX and emits the result as text.
            /// </summary>
            public OperatorParameterValue() : base("{0}", "PARAMETER_VALUE")
            {
            }
        }

        /// <summary>
        /// Marker that replaces each single quote in a converted PARAMETER_VALUE. It is public, so
        /// other code can reference the same marker.
        /// </summary>
        public const string PARAM_KEY_PRE_POST_FIX = "%$%";


        private class Operand : NotificationElement
        {
            /// <summary>
            /// A quoted name inside a function's brackets, stored without its quotes. Text is the
            /// name as written, and the CTC string is the result of
            /// SyntaxConverterBase.WrapVariableCTC on it. Validate looks up the name by Text.
            /// </summary>
            public Operand(string name) : base(SyntaxConverterBase.WrapVariableCTC(name), name)
            {
            }

            public override bool IsOperand()
            {
                return true;
            }
        }

        /// <summary>
        /// None means success. Each other value selects a resource message in GetErrorMessage.
        /// </summary>
        private enum ValidationError
        {
            None,
            InvalidCharacterAtPosition,
            InvalidQuotationMarksInText,
            InvalidFollowingElement,
            InvalidOperand,
            InactiveSignal,
            InactiveTrigger,
            InactiveMethod
        }
        #endregion
    }
}
