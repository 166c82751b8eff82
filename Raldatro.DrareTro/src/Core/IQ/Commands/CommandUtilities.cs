/*
 * Converts command enums to their wire strings and back: action, allowable action, note type and
 * status. The fallback rules differ between conversions. Both action conversions default to
 * "execute"/Execute for unmatched input. Allowable-action enum-to-string defaults to "complete".
 * Note-type and status enum-to-string give an empty string, which their parsers reject with
 * NotSupportedException. The class holds no state, and every method is static.
 */
using System;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
    public class CommandUtilities
    {
        public CommandUtilities()
        {
        }

        /// <summary>
        /// An unmatched value maps to "execute", the same as Execute. Parsing that string therefore
        /// always returns Execute.
        /// </summary>
        public static string ConvertCommandActionAttributeEnumToString(CommandActionAttributeEnum commandAction)
        {
            switch (commandAction)
            {
                case CommandActionAttributeEnum.Execute:
                    return "execute";

                case CommandActionAttributeEnum.Cancel:
                    return "cancel";

                case CommandActionAttributeEnum.Previous:
                    // Previous is written in the short form "prev", which the parsers below
                    // expect.
                    return "prev";

                case CommandActionAttributeEnum.Next:
                    return "next";

                case CommandActionAttributeEnum.Complete:
                    return "complete";

                default:
                    return "execute";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive with no trimming. "Execute", an empty string or
        /// null all fall to the default and return Execute.
        /// </summary>
        public static CommandActionAttributeEnum ConvertCommandActionAttributeStringToEnum(string commandActionString)
        {
            switch (commandActionString)
            {
                case "execute":
                    return CommandActionAttributeEnum.Execute;

                case "cancel":
                    return CommandActionAttributeEnum.Cancel;

                case "prev":
                    return CommandActionAttributeEnum.Previous;

                case "next":
                    return CommandActionAttributeEnum.Next;

                case "complete":
                    return CommandActionAttributeEnum.Complete;

                default:
                    return CommandActionAttributeEnum.Execute;
            }
        }

        /// <summary>
        /// An unmatched value is written as "complete", which parses back to Complete.
        /// </summary>
        public static string ConvertCommandAllowableActionElementsEnumToString(CommandAllowableActionElementsEnum commandAction)
        {
            switch (commandAction)
            {
                case CommandAllowableActionElementsEnum.Previous:
                    return "prev";

                case CommandAllowableActionElementsEnum.Next:
                    return "next";

                case CommandAllowableActionElementsEnum.Complete:
                    return "complete";

                default:
                    return "complete";
            }
        }

        /// <summary>
        /// The input is trimmed first, so " next " gives Next and an all-whitespace string gives
        /// Complete. A null argument throws NullReferenceException at Trim, and any other text
        /// throws NotSupportedException.
        /// </summary>
        public static CommandAllowableActionElementsEnum ConvertCommandAllowableActionElementsStringToEnum(string commandStatusString)
        {
            switch (commandStatusString.Trim())
            {
                case "prev":
                    return CommandAllowableActionElementsEnum.Previous;

                case "next":
                    return CommandAllowableActionElementsEnum.Next;

                case "complete":
                    return CommandAllowableActionElementsEnum.Complete;

                // After trimming, an empty value is read as Complete rather than rejected.
                case "":
                    return CommandAllowableActionElementsEnum.Complete;
            }
            throw new System.NotSupportedException(String.Format("The command action is not supported: {0}", commandStatusString));
        }

        /// <summary>
        /// An unmatched value gives an empty string. The matching parser rejects that, so such a
        /// value cannot round-trip.
        /// </summary>
        public static string ConvertCommandNoteTypeAttributeEnumToString(CommandNoteTypeAttributeEnum noteType)
        {
            switch (noteType)
            {
                case CommandNoteTypeAttributeEnum.Info:
                    return "info";

                case CommandNoteTypeAttributeEnum.Warning:
                    // Warning is written as "warn", not "warning".
                    return "warn";

                case CommandNoteTypeAttributeEnum.Error:
                    return "error";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// There is no trimming and no default. "Info", " info", empty or null all reach the throw.
        /// </summary>
        public static CommandNoteTypeAttributeEnum ConvertCommandNoteTypeAttributeStringToEnum(string noteTypeString)
        {
            switch (noteTypeString)
            {
                case "info":
                    return CommandNoteTypeAttributeEnum.Info;

                case "warn":
                    return CommandNoteTypeAttributeEnum.Warning;

                case "error":
                    return CommandNoteTypeAttributeEnum.Error;
            }
            throw new System.NotSupportedException(String.Format("The command note type is not supported: {0}", noteTypeString));
        }

        /// <summary>
        /// An unmatched status yields an empty string, which
        /// ConvertCommandStatusAttributeStringToEnum rejects.
        /// </summary>
        public static string ConvertCommandStatusAttributeEnumToString(CommandStatusAttributeEnum commandStatus)
        {
            switch (commandStatus)
            {
                case CommandStatusAttributeEnum.Executing:
                    return "executing";

                case CommandStatusAttributeEnum.Completed:
                    return "completed";

                case CommandStatusAttributeEnum.Canceled:
                    return "canceled";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The same three pairs as the enum-to-string direction, listed in a different order. Any
        /// other input, including null, throws NotSupportedException.
        /// </summary>
        public static CommandStatusAttributeEnum ConvertCommandStatusAttributeStringToEnum(string commandStatusString)
        {
            switch (commandStatusString)
            {
                case "executing":
                    return CommandStatusAttributeEnum.Executing;

                case "canceled":
                    return CommandStatusAttributeEnum.Canceled;

                case "completed":
                    return CommandStatusAttributeEnum.Completed;
            }
            throw new System.NotSupportedException(String.Format("The command status is not supported: {0}", commandStatusString));
        }
    }
}
