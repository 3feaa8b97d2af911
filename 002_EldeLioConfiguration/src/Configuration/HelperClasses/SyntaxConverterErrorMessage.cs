/*
 * Carries a syntax-converter outcome as an error code plus format arguments and turns it into a
 * message from ScriptExpressionEditorResources. The parameterless constructor means success
 * (NoError, no arguments); the other constructor takes a code and the values that ToString inserts
 * into that code's resource string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using EldeLio.Configuration.Properties;

namespace EldeLio.Configuration.HelperClasses
{
    public class SyntaxConverterErrorMessage
    {
        public SyntaxConverterErrorMessage()
        {
            ErrorCode = SyntaxConverterErrorCode.NoError;
            // An empty array, not null, so code reading ErrorArgs on a success result gets no
            // arguments rather than a null.
            ErrorArgs = new object[0];
        }

        /// <summary>
        /// Argument order must match the resource's placeholders, for example CannotFollow is built
        /// with the new element's text, then the previous element's text.
        /// </summary>
        public SyntaxConverterErrorMessage(SyntaxConverterErrorCode code, params object[] args)
        {
            ErrorCode = code;
            ErrorArgs = args;
        }

        public SyntaxConverterErrorCode ErrorCode { get; set; }

        public object[] ErrorArgs { get; set; }

        /// <summary>
        /// The attribute keeps this method out of code-coverage measurement.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // Each code has exactly one resource format; ErrorArgs is passed as the params array,
            // so element i fills {i}.
            switch (ErrorCode)
            {
                case SyntaxConverterErrorCode.SyntaxErrorNear:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorSyntaxErrorNearX, ErrorArgs);
                case SyntaxConverterErrorCode.IllegalCharacter:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorIllegalCharacterXfoundAtIndexY, ErrorArgs);
                case SyntaxConverterErrorCode.CannotFollow:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorXcannotFollowY, ErrorArgs);
                case SyntaxConverterErrorCode.InvalidStartingElementInExpression:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorInvalidStartingElementInExpression, ErrorArgs);
                case SyntaxConverterErrorCode.IllegalFunctionArgumentCount:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorIllegalArgumentCountForFunctionX, ErrorArgs);
                case SyntaxConverterErrorCode.MissingFunctionArguments:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorMissingArgumentsForFunctionX, ErrorArgs);
                case SyntaxConverterErrorCode.BracketLevelMismatch:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorBracketLevelMismatch, ErrorArgs);
                case SyntaxConverterErrorCode.InvalidOperand:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorInvalidOperandXForFunctionY, ErrorArgs);
                case SyntaxConverterErrorCode.InactiveSignal:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorSignalIsInactive, ErrorArgs);
                case SyntaxConverterErrorCode.InactiveTrigger:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorTriggerInactive, ErrorArgs);
                case SyntaxConverterErrorCode.InactiveMethod:
                    return string.Format(ScriptExpressionEditorResources.ValidationErrorDatafileIsInactive, ErrorArgs);
                case SyntaxConverterErrorCode.InvalidParameterKey:
                    return String.Format(ScriptExpressionEditorResources.ValidationErrorParameterKeyInvalid, ErrorArgs);
                case SyntaxConverterErrorCode.InactiveStation:
                    return String.Format(ScriptExpressionEditorResources.ValidationErrorStationIsInactive, ErrorArgs);
                case SyntaxConverterErrorCode.InvalidDaqList:
                    return String.Format(ScriptExpressionEditorResources.ValidationErrorDaqListIsInvalid, ErrorArgs);
                case SyntaxConverterErrorCode.InactiveDataset:
                    return String.Format(ScriptExpressionEditorResources.ValidationErrorDatasetIsInactive, ErrorArgs);
                case SyntaxConverterErrorCode.InactivePartition:
                    return String.Format(ScriptExpressionEditorResources.ValidationErrorPartitionIsInactive, ErrorArgs);
                case SyntaxConverterErrorCode.AmbiguousOperandName:
                    return String.Format(ScriptExpressionEditorResources.ValidationErrorAmbiguousOperandName, ErrorArgs);
                case SyntaxConverterErrorCode.NoError:
                    // Success has no message text.
                    return string.Empty;
                // A code with no case here throws rather than producing a partial message.
                default:
                    throw new Exception(string.Format("Unknown Error: {0}", ErrorCode));
            }
        }
    }
}
