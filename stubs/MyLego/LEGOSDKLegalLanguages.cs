// Stand-in for the sign-in SDK's LEGOSDKLegalLanguages: the languages its legal documents come in
// (the ones src/LocalizationManager maps to).
public enum LEGOSDKLegalLanguages
{
    LEGO_enUS,
    LEGO_deDE,
    LEGO_esES,
    LEGO_nlBE,
    LEGO_jaJP,
    LEGO_koKR,
    LEGO_frFR,
    LEGO_daDK,
    LEGO_fiFI,
    LEGO_svSE,
    LEGO_nbNO,
    LEGO_zhCN,
    LEGO_csCZ,
    LEGO_huHU,
    LEGO_itIT,
    LEGO_plPL,
    LEGO_ruRU,
}
