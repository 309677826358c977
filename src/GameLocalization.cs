/// <summary>
/// The texts of the menus and the HUD by id. One language: English.
/// </summary>
public static class GameLocalization
{
    /// <summary>
    /// Looks up a display text by numeric id: menu and HUD texts are below 1000, skill descriptions
    /// start at 1000 and sign-in texts start at 2000.
    /// </summary>
    public static string GetString(int id)
    {
        switch (id)
        {
            case 0: return "Settings";
            case 1: return "Store";
            case 2: return "Account";
            case 3: return "Leaderboard";
            // Ids 0 and 4 give the same text, as do 10, 17 and 2004, so each caller keeps its own
            // id.
            case 4: return "Settings";
            case 5: return "High quality";
            case 6: return "Sounds";
            case 7: return "Music";
            case 8: return "Language";
            case 9: return "Save";
            case 10: return "Back";
            // Texts like this one end in a plus sign or a space because the caller appends a
            // value, so appending 50 gives "Thank you! Crystals: +50".
            case 11: return "Thank you! Crystals: +";
            case 12: return "The purchase did not go through.";
            case 13: return "Use ";
            case 14: return "Cancel";
            case 15: return "Resume";
            case 16: return "Main menu";
            case 17: return "Back";
            case 18: return "Rescue (250 crystals)";
            case 19: return "Try again";
            case 20: return "Crystals";
            case 21: return "Buy a heart (25 crystals)";
            case 22: return "Buy 100 gold (25 crystals)";
            // Ids 23 to 25 and 32 to 36 have no case and fall through to the empty result.
            case 26: return "Loading the store...";
            case 27: return "An interrupted purchase was completed:";
            case 28: return "you now have";
            case 29: return "crystals.";
            case 30: return "Guest";
            case 31: return "Drag a tower onto a free place to build it. Tap a tower to upgrade, sell or remove it. Do not let the creeps reach your base!";
            case 37: return "Daily bonus: +25 crystals!";
            case 38: return "Donations to the game arrive here as crystals.";
            // These descriptions are in the same order as SkillType's Kill, Stun and Slow.
            case 1000: return "Kill: destroys every creep on the map.";
            case 1001: return "Stun: stops every creep for 2 seconds.";
            case 1002: return "Slow: halves the speed of every creep for 5 seconds.";
            case 2000: return "Welcome!";
            case 2001: return "Latest news";
            case 2002: return "Login";
            case 2003: return "Password";
            case 2004: return "Back";
            case 2005: return "Sign in";
            case 2006: return "No account yet? Register on the game's website.";
            case 2007: return "Wrong login or password.";
            case 2008: return "The server's answer could not be read.";
            case 2009: return "Sign out";
            case 2010: return "Member: ";
        }
        // Any id without a case, including negative ones, returns an empty string rather than
        // null.
        return string.Empty;
    }
}
