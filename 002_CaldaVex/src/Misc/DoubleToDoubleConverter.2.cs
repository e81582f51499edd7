using System;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Applies one arithmetic step given by the parameter. Its first character is the operator and
    /// the rest is the operand; for example "x0.5" halves 200 to 100.
    /// </summary>
    public class DoubleToDoubleConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int valueInt;
            string valueString;
            double valueDouble;

            // Null gives an empty string, not a number.
            if(value == null) return "";

            // Ints are widened to double so both input types share one path.
            if(value is int)
            {
                valueInt = (int)value;
                valueDouble = valueInt;
            }
            else if(value is double)
            {
                valueDouble = (double)value;
            }
            else throw new Exception("Did not pass in a Int32 or Double into DoubleToDoubleConverter");

            // At least two characters are needed: one operator plus at least one digit of operand.
            if(parameter == null || (valueString = parameter as string) == null || string.IsNullOrWhiteSpace(valueString) || valueString.Length < 2)
            {
                throw new Exception("Did not pass in a valid String into DoubleToDoubleConverter parameter");
            }

            var operand = valueString[0];
            var operationDouble = default(double);

            // The operand is parsed with the current culture, so "x0,5" is required where comma is
            // the decimal separator.
            if(!double.TryParse(valueString.Substring(1), out operationDouble))
            {
                throw new Exception("Did not pass in a valid Double into DoubleToDoubleConverter parameter");
            }

            switch(operand)
            {
                case '+':
                    return valueDouble + operationDouble;
                case '-':
                    return valueDouble - operationDouble;
                // Multiplication uses the letter x, not an asterisk.
                case 'x':
                    return valueDouble * operationDouble;
                case '/':
                    // Division by zero gives Infinity or NaN rather than throwing.
                    return valueDouble / operationDouble;
                default:
                    throw new Exception("Invalid operation");
            }
        }
    }
}
