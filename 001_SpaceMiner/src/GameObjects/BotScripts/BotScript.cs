using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ZalbeTo;

namespace SpaceMiner.GameObjects.BotScripts
{
  /// <summary>
  /// Holds a command script, eight lettered macros (A to H) that expand inside it, and ten voxel
  /// type slots.
  /// </summary>
  public class BotScript
  {

    #region Private Statics
    /// <summary>
    /// Sets the order in which BotCommands expands macros; it must list the same letters as the
    /// macros keys and the letters accepted by the string checks.
    /// </summary>
    private static char[] allMacros = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H' };
    #endregion


    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public BotScript()
    {
      // Fills every slot so that none starts out null.
      for(int item = 0; item < types.Length; item++)
      {
          types[item] = (VoxelTypeItem)(ItemFactory.GetItem("Light Basalt"));
      }
    }

    #endregion



    #region Public Enums
    public enum BotScriptError
    {
      None,
      Recurssion,
      Badformat,
    }
    #endregion



    #region Macro Support

    public string Name = "New Script";
    /// <summary>
    /// Validation starts at index 1, so the first character of this string is never checked.
    /// </summary>
    public string botScript = "0";
    private Dictionary<char, string> macros = new Dictionary<char, string>()
    {
      { 'A', string.Empty },
      { 'B', string.Empty },
      { 'C', string.Empty },
      { 'D', string.Empty },
      { 'E', string.Empty },
      { 'F', string.Empty },
      { 'G', string.Empty },
      { 'H', string.Empty },
    };

    public VoxelTypeItem[] types = new VoxelTypeItem[10];

    /// <summary>
    /// An unknown letter gives an empty string instead of throwing, so the recursion walk treats it
    /// as having no body.
    /// </summary>
    public string GetMacro(char macro)
    {
      string result;
      if(!macros.TryGetValue(macro, out result)) return string.Empty;

      return result;
    }

    /// <summary>
    /// Any char can be added as a key, but BotCommands only expands the letters in allMacros.
    /// </summary>
    public void SetMacro(char macro, string macroText)
    {
      macros[macro] = macroText;
    }

    public BotScriptError Valid()
    {
      // Recursion is checked first, so a looping script reports Recurssion even if it is also
      // malformed. Only the top-level script is format-checked, not the macro bodies.
      int startPosition = 1;

      // Check for Macro Recursion
      if(Valid(botScript, new List<char>())) return BotScriptError.Recurssion;

      // Check for Valid command and prarmater string
      if(ValidString(botScript, startPosition) != 0) return BotScriptError.Badformat;

      return BotScriptError.None;
    }

    /// <summary>
    /// Expands macros until no macro letter is left. A result over 200000 characters sets
    /// validLength false and is returned as an empty string.
    /// </summary>
    public string BotCommands(ref bool validLength)
    {
      string botString = botScript;
      validLength = true;

      // Replace Macro until string is final
      bool isChanged = true;
      // One pass can bring back an earlier letter. With A = "mf" and B = "Al", "B" becomes "Al" in
      // the first pass and "mfl" in the second.
      while(isChanged)
      {
        isChanged = false;
        
        foreach(char macro in allMacros)
        {
          // This cap bounds growth. With A = "AA", a script "A" doubles on each replacement and
          // stops after 18 of them, at 262144 characters.
          while(botString.Length < 200000)
          {
            // Contains(char) here resolves to LINQ's Enumerable.Contains, which is why System.Linq
            // is imported.
            if(!botString.Contains(macro)) break;
            // Replaces every occurrence at once; an empty macro body simply deletes the letter.
            botString = botString.Replace(macro.ToString(), macros[macro]);
            isChanged = true;
          }
        }
      }

      if(botString.Length > 200000)
      {
        validLength = false;
        botString = string.Empty;
      }

      return botString;
    }

    /// <summary>
    /// Validate a macro string
    /// </summary>
    private bool Valid(string script, List<char> used)
    {
      // Walk each char macro looking for trouble
      foreach(char macro in allMacros)
      {
        // Not a macro command so ignore
        if(!script.Contains(macro)) continue;

        // Used already: recurrence
        if(used.Contains(macro)) return true;

        // Add to used list
        used.Add(macro);

        // Check for trouble check all macros
        if(Valid(GetMacro(macro), used)) return true;

        // Leave the path so sibling branches may reuse this macro
        used.Remove(macro);
      }

      // No used Macro
      return false;
    }

    /// <summary>
    /// Only the first macro letter found in script is followed, and its result is returned at once.
    /// </summary>
    public bool HasRecurrence(string script, char macro)
    {
      // Direct recurrence
      if(script.Contains(macro)) return true;

      // Check remaining macros
      foreach(char ch in script)
      {
        // No such macro
        if(!macros.ContainsKey(ch)) continue;

        // The macro is associated with a recurrence
        return HasRecurrence(macros[ch], macro);
      }

      // no recurrence
      return false;
    }
    #endregion


    #region IsValidString
    /// <summary>
    /// Returns 0 when everything from startPos parses, otherwise the index where parsing failed.
    /// Grammar: b{rate}{2-8}, m{rate}, a{rate}, l, r, A-H. For "0bf9" this returns 3; for "0b" it
    /// returns 2, which equals the length.
    /// </summary>
    public static int IsValidString(string cmd, int startPos)
    {
      int pos = startPos;

      while(pos < cmd.Length)
      {
        if(cmd[pos] == 'b')
        {
          // Check for `rate`
          pos++;
          if(IsRate(cmd, pos))
          {
            // Check for `value`
            pos++;
            // The build value must be a single digit from 2 to 8.
            if(IsBuildValue(cmd, pos))
            {
              pos++;
            }
            else
            {
              // Invalid build command so return pos
              return pos;
            }
          }
          else
          {
            // Invalid build command so return pos
            return pos;
          }
        }
        else if(cmd[pos] == 'm')
        {
          // Check for `rate`
          pos++;
          if(IsRate(cmd, pos))
          {
            pos++;
          }
          else
          {
            // Invalid command so return pos
            return pos;
          }
        }
        else if(cmd[pos] == 'a')
        {
          // Check for `rate`
          pos++;
          if(IsRate(cmd, pos))
          {
            pos++;
          }
          else
          {
            // Invalid command so return pos
            return pos;
          }
        }
        else if(cmd[pos] == 'l')
        {
          // L command
          pos++;
        }
        else if(cmd[pos] == 'r')
        {
          // R command
          pos++;
        }
        else if(((cmd[pos] == 'A') ||
                  (cmd[pos] == 'B') ||
                  (cmd[pos] == 'C') ||
                  (cmd[pos] == 'D') ||
                  (cmd[pos] == 'E') ||
                  (cmd[pos] == 'F') ||
                  (cmd[pos] == 'G') ||
                  (cmd[pos] == 'H')))
        {
          // Macro
          pos++;
        }
        else
        {
          // Unknown char
          return pos;
        }
      }

      return 0;
    }

    /// <summary>
    /// Same grammar and return values as IsValidString; this is the check that Valid() calls.
    /// </summary>
    public int ValidString(string cmd, int startPos)
    {
      int pos = startPos;

      while(pos < cmd.Length)
      {
        if(cmd[pos] == 'b')
        {
          // Check for `rate`
          pos++;
          if(IsRate(cmd, pos))
          {
            // Check for `value`
            pos++;
            if(IsBuildValue(cmd, pos))
            {
              pos++;
            }
            else
            {
              // Invalid build command so return pos
              return pos;
            }
          }
          else
          {
            // Invalid build command so return pos
            return pos;
          }
        }
        else if(cmd[pos] == 'm')
        {
          // Check for `rate`
          pos++;
          if(IsRate(cmd, pos))
          {
            pos++;
          }
          else
          {
            // Invalid command so return pos
            return pos;
          }
        }
        else if(cmd[pos] == 'a')
        {
          // Check for `rate`
          pos++;
          if(IsRate(cmd, pos))
          {
            pos++;
          }
          else
          {
            // Invalid command so return pos
            return pos;
          }
        }
        else if(cmd[pos] == 'l')
        {
          // L command
          pos++;
        }
        else if(cmd[pos] == 'r')
        {
          // R command
          pos++;
        }
        else if(((cmd[pos] == 'A') ||
                  (cmd[pos] == 'B') ||
                  (cmd[pos] == 'C') ||
                  (cmd[pos] == 'D') ||
                  (cmd[pos] == 'E') ||
                  (cmd[pos] == 'F') ||
                  (cmd[pos] == 'G') ||
                  (cmd[pos] == 'H')))
        {
          // Macro
          pos++;
        }
        else
        {
          // Unknown char
          return pos;
        }
      }

      return 0;
    }

    private static bool IsBuildValue(string cmd, int pos)
    {
      // Past the end counts as invalid, so a command cut off at the end of the string reports its
      // index.
      if(pos >= cmd.Length) return false;

      return ('2' == cmd[pos]) || ('3' == cmd[pos]) || ('4' == cmd[pos]) || ('5' == cmd[pos]) || ('6' == cmd[pos]) || ('7' == cmd[pos]) || ('8' == cmd[pos]);
    }

    private static bool IsRate(string cmd, int pos)
    {
      if(pos >= cmd.Length) return false;

      // The only accepted rate letters are f, u, d and z.
      return (cmd[pos] == 'f') ||
             (cmd[pos] == 'u') ||
             (cmd[pos] == 'd') ||
             (cmd[pos] == 'z');
    }
    #endregion

  }
}
