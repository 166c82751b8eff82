/*
 * Helpers for WinForms Validating handlers. Most of them build a Checker that returns an error
 * text and pass it to Validate, which sets Cancel on error and writes the text to the
 * ErrorProvider. The range helpers turn control text into Excel ranges through the application,
 * and a COM failure counts as no range. ValidateFloatNumber sets its errors directly rather than
 * through Validate.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QUAREVIARefEdit;
using Microsoft.Office.Interop.Excel;

namespace NordeTia
{
    internal static class ValidatingUtils
    {
        /// <summary>
        /// Returns the error text for a control; null or empty means the value is valid.
        /// </summary>
        public delegate string Checker();

        public static void ValidateEmptyTextControl(Control i_control, CancelEventArgs i_arg,
                                                    ErrorProvider i_errorProvider, string i_errorDesc)
        {
            Validate(i_control, i_arg, i_errorProvider, () => {
                                                            return string.IsNullOrEmpty(i_control.Text) ? i_errorDesc : string.Empty;
                                                        });
        }

        public static void ValidateSingleQuote(Control i_control, CancelEventArgs i_arg,
                                               ErrorProvider i_errorProvider, string i_errorDesc)
        {
            Validate(i_control, i_arg, i_errorProvider, () => {
                                                            string text = i_control.Text.Trim();
                                                            // Strips one pair of outer quotes, then removes
                                                            // doubled quotes, and any quote left over is an
                                                            // error. For example, "a""b" becomes a""b, then ab,
                                                            // which is valid, while a"b fails. The Length > 1
                                                            // test keeps a lone quote from counting as both the
                                                            // opening and the closing quote.
                                                            if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length > 1)
                                                            {
                                                                text = text.Substring(1, text.Length - 2);
                                                            }

                                                            // A null replacement removes each doubled quote.
                                                            text = text.Replace("\"\"", null);
                                                            return text.Contains("\"") ? i_errorDesc : string.Empty;
                                                        });
        }

        public static void ValidateEmptyOneOfRefs(Control i_controlA, Control i_controlB,
                                                  CancelEventArgs i_arg, ErrorProvider i_errorProvider,
                                                  string i_errorDesc)
        {
            // Both controls run the same either-or check so that the error icon appears on each of
            // them.
            Validate(i_controlA, i_arg, i_errorProvider, () => {
                                                            return i_controlA.Text.Length == 0 && i_controlB.Text.Length == 0
                                                                       ? i_errorDesc
                                                                       : string.Empty;
                                                        });
            Validate(i_controlB, i_arg, i_errorProvider, () => {
                                                            return i_controlA.Text.Length == 0 && i_controlB.Text.Length == 0
                                                                       ? i_errorDesc
                                                                       : string.Empty;
                                                        });
        }

        public static void ValidateCheckedElements(ListView i_control, CancelEventArgs i_arg,
                                                   ErrorProvider i_errorProvider, string i_errorDesc)
        {
            Validate(i_control, i_arg, i_errorProvider, () => {
                                                            // Fails when the list has no checked items.
                                                            return i_control.CheckedIndices.Count == 0
                                                                       ? i_errorDesc
                                                                       : string.Empty;
                                                        });
        }

        public static void ValidateRange(QUAREVIARefEdit.QUAREVIARefEdit i_control, CancelEventArgs i_arg,
                                         ErrorProvider i_errorProvider, Microsoft.Office.Interop.Excel.Application i_app)
        {
            Validate(i_control, i_arg, i_errorProvider, () => {
                                                            // On success this returns null, which Validate
                                                            // treats the same as an empty string.
                                                            if (ValidatingUtils.GetOutputRange(i_app, i_control.Text) == null)
                                                            {
                                                                return "Incorrect range";
                                                            }
                                                            return null;
                                                        });
        }

        public static void
            Validate(Control i_control, CancelEventArgs i_arg, ErrorProvider i_errorProvider,
                     Checker i_checkConsistency)
        {
            // Sets Cancel only when the check fails. When the check passes, a message already on
            // the control is written back rather than cleared, and Cancel stays unset, so focus
            // can leave while the icon remains.
            string retVal = i_checkConsistency();
            if (!string.IsNullOrEmpty(retVal))
                i_arg.Cancel = true;
            else if (i_errorProvider.GetError(i_control).Length != 0)
                retVal = i_errorProvider.GetError(i_control);
            i_errorProvider.SetError(i_control, retVal);
        }

        public static Range GetOutputRange(Microsoft.Office.Interop.Excel.Application i_app, string i_range)
        {
            try
            {
                // Text that is not a valid reference makes the interop call throw a COMException,
                // which becomes a null result.
                return i_app.Range[i_range];
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses with the current culture and accepts the bounds themselves. With min 0 and max
        /// 100, 100 passes and 100.5 fails. Unlike Validate, a passing value clears the control's
        /// error.
        /// </summary>
        public static void ValidateFloatNumber(Control i_control, CancelEventArgs i_arg,
                                               ErrorProvider i_errorProvider, double i_min, double i_max)
        {
            double val;
            if (!double.TryParse(i_control.Text, out val))
            {
                i_errorProvider.SetError(i_control, "Incorrect numeric format");
                i_arg.Cancel = true;
                return;
            }

            if (i_min > val || i_max < val)
            {
                string errorString = string.Format("Number must be between {0} and {1}", i_min, i_max);
                i_errorProvider.SetError(i_control, errorString);
                i_arg.Cancel = true;
            }
            else
                i_errorProvider.SetError(i_control, string.Empty);
        }

        public static void ValidateRangesIntersection(QUAREVIARefEdit.QUAREVIARefEdit i_inControl, QUAREVIARefEdit.QUAREVIARefEdit i_outControl,
                                                      CancelEventArgs i_arg, ErrorProvider i_errorProvider,
                                                      Microsoft.Office.Interop.Excel.Application i_app, string i_errorDesc)
        {
            Validate(i_outControl, i_arg, i_errorProvider, () =>
                                                           {
                                                               // The overlap check runs only when GetIsRange is
                                                               // true for both controls; otherwise the output
                                                               // control passes.
                                                               if (i_inControl.GetIsRange() && i_outControl.GetIsRange())
                                                               {
                                                                   object empty = Type.Missing;
                                                                   // Intersect takes two ranges and 28 more optional
                                                                   // arguments, which are all filled with Type.Missing.
                                                                   // A non-null result means the output range overlaps
                                                                   // the input range, which is reported as an error.
                                                                   if (i_app.Intersect(
                                                                           ValidatingUtils.GetOutputRange(i_app, i_inControl.Text),
                                                                           ValidatingUtils.GetOutputRange(i_app, i_outControl.Text),
                                                                           empty, empty, empty, empty, empty,
                                                                           empty, empty, empty, empty, empty,
                                                                           empty, empty, empty, empty, empty,
                                                                           empty, empty, empty, empty, empty,
                                                                           empty, empty, empty, empty, empty,
                                                                           empty, empty, empty) != null)
                                                                   {
                                                                       return i_errorDesc;
                                                                   }
                                                               }

                                                               return string.Empty;
                                                           });
        }
    }
}
