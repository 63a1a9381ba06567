/*
 * Lists three AI difficulty levels, with MAX_AI_TYPES holding their count.
 */
namespace CymeVan
{
    public enum AIType
    {
        Easy = 0,
        Medium = 1,
        Hard = 2,

        MAX_AI_TYPES = 3,
    };
}
