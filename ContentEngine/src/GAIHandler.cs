/*
 * Declares an empty class whose only constructor takes no arguments and does nothing.
 */
using UnityEngine;

public class GAIHandler {
	public GAIHandler () {
	}
}
