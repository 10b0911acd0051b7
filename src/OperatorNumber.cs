/*
 * Compares an integer with a value string using an operator string, as used by behavior
 * conditions. The value string is parsed anew on each comparison.
 */
using System;
using UnityEngine;

public class OperatorNumber
{
	public static bool operate(int number, string symbol, string valueString)
	{
		switch(symbol)
		{
		case ">":
			return number > int.Parse(valueString);
		case ">=":
			return number >= int.Parse(valueString);
		case "<":
			return number < int.Parse(valueString);
		case "<=":
			return number <= int.Parse(valueString);
		case "==":
			return number == int.Parse(valueString);
		case "!=":
			return number != int.Parse(valueString);

		// extended operator
		case "between":
			string[] values = valueString.Split(',');
			// The range is inclusive, so "15,30" accepts both 15 and 30.
			return number >= int.Parse(values[0]) && number <= int.Parse(values[1]);
		case "is":
			return operateIs(number, valueString);
		default:
			// An unknown operator logs an error and gives false. int.Parse still throws on a value
			// that is not numeric.
			Debug.LogError("[OperatorNumber][operate] Behavior condition operator, not supported symbl: " + symbol);
			return false;
		}
	}

	protected static bool operateIs(int number, string valueString)
	{
		// The test % 2 != 0 also counts negative odd numbers as odd: -3 % 2 is -1.
		if(valueString == "odd")
			return number % 2 != 0;
		else if(valueString == "even")
			return number % 2 == 0;
		else
		{
			Debug.LogError("Operator 'is' doesn't support valueString " + valueString);
			return false;
		}
	}
}
