/*
 * Marks a method as an admin command, carrying a description, an optional typed command and an
 * optional keyboard shortcut, and prints itself as one row of a help table. Several of these
 * attributes may sit on one method. Alt, Control and Shift store no flags of their own: they read
 * and rebuild the shortcut, so they only take effect once a shortcut exists. In attribute syntax,
 * named arguments are applied after the constructor, so a shortcut given there is already set.
 */
using System;

namespace Belmeto.Diagnostics
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class AdminCommandAttribute : Attribute
    {
        /// <summary>
        /// Leaves Description, Command and Shortcut null, so IsRunnable stays false and DisplayHelp
        /// prints nothing until Command or Shortcut is assigned.
        /// </summary>
        public AdminCommandAttribute()
        {
        }

        public AdminCommandAttribute(string description, string command)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            Description = description;
            Command = command;
        }

        /// <summary>
        /// Command stays null here, so the help row shows a blank command column.
        /// </summary>
        public AdminCommandAttribute(string description, ConsoleKey key)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));

            Description = description;
            Shortcut = new KeyInfo(key);
        }

        public AdminCommandAttribute(string description, ConsoleKey key, string command)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            Description = description;
            Shortcut = new KeyInfo(key);
            Command = command;
        }

        public AdminCommandAttribute(string description, KeyInfo shortcut)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));
            if (shortcut == null)
                throw new ArgumentNullException(nameof(shortcut));

            Description = description;
            Shortcut = shortcut;
        }

        public AdminCommandAttribute(string description, KeyInfo shortcut, string command)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));
            if (shortcut == null)
                throw new ArgumentNullException(nameof(shortcut));
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            Description = description;
            Shortcut = shortcut;
            Command = command;
        }

        public bool Alt
        {
            get => Shortcut?.Alt ?? false;
            // Replaces the shortcut with a new KeyInfo that copies key, Shift and Control and
            // takes the new Alt. Without a shortcut the value is dropped, and the getter keeps
            // returning false.
            set
            {
                if (Shortcut != null)
                    Shortcut = new KeyInfo(Shortcut.Key, Shortcut.Shift, value, Shortcut.Control);
            }
        }

        public string Command { get; set; }

        public bool Control
        {
            get => Shortcut?.Control ?? false;
            set
            {
                // Same pattern as Alt: only Control changes in the rebuilt shortcut, and nothing
                // happens without one.
                if (Shortcut != null)
                    Shortcut = new KeyInfo(Shortcut.Key, Shortcut.Shift, Shortcut.Alt, value);
            }
        }

        public string Description { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// An attribute with only a description is not runnable and is skipped by DisplayHelp.
        /// </summary>
        public bool IsRunnable => Command != null || Shortcut != null;

        public bool Shift
        {
            get => Shortcut?.Shift ?? false;
            set
            {
                // Same pattern as Alt: only Shift changes in the rebuilt shortcut, and nothing
                // happens without one.
                if (Shortcut != null)
                    Shortcut = new KeyInfo(Shortcut.Key, value, Shortcut.Alt, Shortcut.Control);
            }
        }

        public KeyInfo Shortcut { get; set; }
 
        public void DisplayHelp()
        {
            // Default widths: 36 characters for the shortcut column and 20 for the command column.
            DisplayHelp(36, 20);
        }

        public void DisplayHelp(int maxKeyLength, int maxCommandLength)
        {
            if (!IsRunnable)
                return;
            var bufferWidth = Console.BufferWidth;
            // The description column starts after one leading space, both fixed columns and two
            // three-character " | " separators. With the defaults that is 1 + 36 + 20 + 3 + 3 =
            // 63, leaving 57 characters per line in a 120-wide buffer.
            var descriptionColumnPadding = 1 + maxKeyLength + maxCommandLength + 3 + 3;
            var maxDescriptionLength = bufferWidth - descriptionColumnPadding;
            // Wrapped text is split on CRLF only, and empty lines are dropped.
            var descriptionLines = Belmeto.Text.TextUtilities.WordWrap(Description, maxDescriptionLength).Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            var description = string.Empty;
            
            foreach (var line in descriptionLines)
            {
                // Every line after the first is indented by the full padding so it lines up under
                // the description column.
                if (description.Length > 0)
                    description += string.Empty.PadLeft(descriptionColumnPadding);
                description += line + "\r\n";
            }
            // Strips the last CRLF and any trailing whitespace, because WriteLine ends the row
            // itself.
            description = description.TrimEnd();
    
            // The format is built in two steps: with the defaults the outer Format turns "
            // {{0,-{0}}}" into " {0,-36}", which left-aligns the shortcut text in a 36-wide field.
            // Longer text is not cut, so it pushes the later columns right.
            ColoredConsole.Write(ConsoleColor.Yellow, string.Format(string.Format(" {{0,-{0}}}", maxKeyLength), Shortcut));
            ColoredConsole.Write(ConsoleColor.Gray, " | ");
            ColoredConsole.Write(ConsoleColor.Yellow, string.Format(string.Format("{{0,-{0}}}", maxCommandLength), Command));
            ColoredConsole.Write(ConsoleColor.Gray, " | ");
            ColoredConsole.WriteLine(ConsoleColor.Yellow, description);
        }
    }
}
