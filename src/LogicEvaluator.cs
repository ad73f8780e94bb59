using System;

/// <summary>
/// Works out the whole-number value of a narrative expression such as "luck>4", "=gold+2*bonus" or
/// "(a>=2&&b!=1)||met". Names are looked up through the caller's function; numbers, parentheses,
/// + - * / %, the comparisons == (or =) != &lt; &lt;= &gt; &gt;=, ! and the logic && (or &) and || (or |)
/// are read, a comparison or logic giving 1 for true and 0 for false. Text it cannot read gives 0.
/// </summary>
public class LogicEvaluator {

	string text;
	int position;
	Func<string, int> lookup;

	public int evaluateString(string expression, Func<string, int> variableLookup) {
		text = expression ?? string.Empty;
		position = 0;
		lookup = variableLookup;
		try {
			int result = orExpression();
			skipSpaces();
			if (position < text.Length) {
				throw new FormatException("unexpected '" + text[position] + "'");
			}
			return result;
		} catch (Exception e) when (e is FormatException || e is DivideByZeroException) {
			MDebug.LogError("[LogicEvaluator] Cannot evaluate \"" + text + "\": " + e.Message);
			return 0;
		}
	}

	int orExpression() {
		int value = andExpression();
		while (take("||") || take("|")) {
			int right = andExpression();
			value = (value > 0 || right > 0) ? 1 : 0;
		}
		return value;
	}

	int andExpression() {
		int value = comparison();
		while (take("&&") || take("&")) {
			int right = comparison();
			value = (value > 0 && right > 0) ? 1 : 0;
		}
		return value;
	}

	int comparison() {
		int value = sum();
		while (true) {
			if (take("==") || take("=")) { value = value == sum() ? 1 : 0; }
			else if (take("!=")) { value = value != sum() ? 1 : 0; }
			else if (take("<=")) { value = value <= sum() ? 1 : 0; }
			else if (take(">=")) { value = value >= sum() ? 1 : 0; }
			else if (take("<")) { value = value < sum() ? 1 : 0; }
			else if (take(">")) { value = value > sum() ? 1 : 0; }
			else { return value; }
		}
	}

	int sum() {
		int value = product();
		while (true) {
			if (take("+")) { value += product(); }
			else if (take("-")) { value -= product(); }
			else { return value; }
		}
	}

	int product() {
		int value = unary();
		while (true) {
			if (take("*")) { value *= unary(); }
			else if (take("/")) { value /= unary(); }
			else if (take("%")) { value %= unary(); }
			else { return value; }
		}
	}

	int unary() {
		if (take("-")) { return -unary(); }
		if (take("+")) { return unary(); }
		if (take("!")) { return unary() > 0 ? 0 : 1; }
		if (take("(")) {
			int value = orExpression();
			if (!take(")")) {
				throw new FormatException("missing ')'");
			}
			return value;
		}
		skipSpaces();
		int start = position;
		while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_')) {
			position++;
		}
		if (start == position) {
			throw new FormatException(position < text.Length ? "unexpected '" + text[position] + "'" : "missing value");
		}
		string word = text.Substring(start, position - start);
		if (char.IsDigit(word[0])) {
			if (!int.TryParse(word, out int number)) {
				throw new FormatException("bad number " + word);
			}
			return number;
		}
		return lookup(word);
	}

	/// <summary>Moves past the symbol when it comes next; "=" is not taken from "==", nor "!" from "!=".</summary>
	bool take(string symbol) {
		skipSpaces();
		if (string.CompareOrdinal(text, position, symbol, 0, symbol.Length) != 0) {
			return false;
		}
		int after = position + symbol.Length;
		if (symbol.Length == 1 && after < text.Length && text[after] == '=' && "=!<>".IndexOf(symbol[0]) >= 0) {
			return false;
		}
		position = after;
		return true;
	}

	void skipSpaces() {
		while (position < text.Length && char.IsWhiteSpace(text[position])) {
			position++;
		}
	}
}
