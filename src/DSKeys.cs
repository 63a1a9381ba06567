/*
 * Gives each button its own bit, from 1 for KEY_A up to 1 << 18, so several pressed keys can be
 * joined with | into one value and tested with &.
 */
namespace CymeVan
{
    public enum DSKeys
    {
        KEY_A = (1 << 0),
        KEY_B = (1 << 1),
        KEY_SELECT = (1 << 2),
        KEY_START = (1 << 3),
        KEY_RIGHT = (1 << 4),
        KEY_LEFT = (1 << 5),
        KEY_UP = (1 << 6),
        KEY_DOWN = (1 << 7),
        KEY_R = (1 << 8),
        KEY_L = (1 << 9),
        KEY_X = (1 << 10),
        KEY_Y = (1 << 11),

        //Unsupported keys
        KEY_TOUCH = (1 << 12),
        KEY_LID = (1 << 13),

        KEY_STARTGAME = (1 << 14),

        KEY_RS_RIGHT = (1 << 15),
        KEY_RS_LEFT = (1 << 16),
        KEY_RS_UP = (1 << 17),
        KEY_RS_DOWN = (1 << 18),
    };
}
