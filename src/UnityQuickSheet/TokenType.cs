/*
 * Kinds of tokens: a comma, a quote or a plain value.
 */
using UnityEngine;


namespace UnityQuickSheet {
    public enum TokenType {
        Comma,
        Quote,
        Value
    }
}
