/*
 * Score kinds for individual tests and totals; UNKNOWN is zero and the default.
 */
namespace UICore.Code
{
    public enum ScoreType
    {
        UNKNOWN,
        GAME_TEST_1,
        GAME_TEST_2,
        PHYSICS_TEST,
        COMBINED_TEST,
        DEMO,
        GRAPHICS_SCORE,
        PHYSICS_SCORE,
        COMBINED_SCORE,
        OVERALL_SCORE
    }
}
