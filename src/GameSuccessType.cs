/*
 * The kinds of game success; values count from 0 in declared order, with UNKNOWN last.
 */
namespace Drarelin
{
    public enum GameSuccessType
    {
        SESSION_TIME,
        ACC_TIME,
        TOTAL_CLICKS,
        COLLECTED_BUTTERFLIES,
        NB_KONG_COLLECTED,
        NB_COMBO_MAX,
        NB_CRAB,
        NICE_BLOB,
        NB_CRAB_BOSS,
        NB_DIVIN,
        NB_BERSERK,
        POIDS_FISH_TOTAL,
        NB_SEQ_FRUITS,
        NB_SOLO,
        TPS_DEBUT,
        UNKNOWN
    }
}
