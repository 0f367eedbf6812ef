/*
 * Holds the menu captions as static strings, filled from a Russian or English table that is picked
 * by the language string stored in GlobalVars.
 */
using UnityEngine;

public static class AllInscriptions {
    public static string Play = string.Empty;
    public static string OfflineMod = string.Empty;
    public static string MultiPlayerMod = string.Empty;
    public static string MainMenu = string.Empty;
    public static string Continue = string.Empty;
    public static string CreateNewServ = string.Empty;

    #region RU/EN
    static readonly string[] Russian = { "Играть", "Оффлайн", "Онлайн", "Меню", "Продолжить", "Создать сервер" };
    static readonly string[] English = { "Play", "OfflineMod", "MultyPlayer", "Main menu", "Return game", "Create server" };
    #endregion
    /// <summary>
    /// Any language other than Russian, including English, gets the English table.
    /// </summary>
    static string[] GetInscriptions(string Language) {
        if (Language == SystemLanguage.Russian.ToString()) {
            return Russian;
        } else if (Language == SystemLanguage.English.ToString()) {
            return English;
        }
        return English;
    }
    public static void SetLanguage() {
        // Each table's entry order must match the assignments below, and each table needs at least
        // six entries or the indexing throws.
        string[] ss = GetInscriptions(GlobalVars.Language);
        Play = ss[0];
        OfflineMod = ss[1];
        MultiPlayerMod = ss[2];
        MainMenu = ss[3];
        Continue = ss[4];
        CreateNewServ = ss[5];
    }
}
