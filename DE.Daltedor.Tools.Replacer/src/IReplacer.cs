using System.Collections.Generic;

namespace DE.Daltedor.Tools.Replacer
{
    /// <summary>
    /// Führt die Such- und Ersetzungsoperation nach dem entsprechenden Typ durch
    /// </summary>
    public interface IReplacer
    {
        /// <summary>
        /// Enthält die eigentliche Suchoperation
        /// </summary>
        /// <param name="searchExpression">Ausdruck nach dem gesucht wird</param>
        /// <param name="content">Zu durchsuchender Inhalt</param>
        /// <param name="filePath">Pfad der aktuell bearbeiteten Datei</param>
        /// <param name="ignoreExceptions">kennzeichnet ob Fehlermeldungen unterdrückt werden sollen</param>
        object[] Search(string searchExpression, string content, string filePath, bool ignoreExceptions);

        /// <summary>
        /// Enthält die eigentliche Ersetzungsoperation
        /// </summary>
        /// <param name="replacementItem">zu ersetzendes Objekt</param>
        /// <param name="replacementValue">neuer Value für das zu ersetzende Objekt</param>
        /// <param name="content">zu veränderner Inhalt</param>
        /// <param name="filePath">Pfad der aktuell bearbeiteten Datei</param>
        /// <param name="ignoreExceptions">kennzeichnet ob Fehlermeldungen unterdrückt werden sollen</param>
        /// <param name="contextDictionary">Enthält Objektkontexte die bei der Ersetzung verwendet werden</param>
        string Replace(object replacementItem, string replacementValue, string content, string filePath, bool ignoreExceptions, Dictionary<string, object> contextDictionary);

        /// <summary>
        /// Setzt Objektzustand zurück
        /// </summary>
        void Reset();
    }
}
