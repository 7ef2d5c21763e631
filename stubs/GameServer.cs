// Stand-in for the game's server, which can't be reached from here. It answers logins from
// GameServer.ini in the working directory: one section per character, named name@host, with
// Password, Level, Gold, Class, Guild and ALU.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using TorleLix.Common;

namespace TorleLix.Stubs
{
    internal record CharacterData(int Level, long Gold, string Class, string Guild, string Alu);

    internal static class GameServer
    {
        public const string DataFile = "GameServer.ini";

        /// <summary>
        /// Throws KeyNotFoundException for an unknown character and UnauthorizedAccessException for a
        /// wrong password.
        /// </summary>
        public static CharacterData Login(string name, string host, string password)
        {
            var characters = IniFile.Read(Path.GetFullPath(DataFile));
            if (!characters.TryGetValue(name + "@" + host, out var values))
            {
                throw new KeyNotFoundException($"Unknown character {name} on {host}.");
            }

            if (!values.TryGetValue("Password", out var storedPassword) || storedPassword != password)
            {
                throw new UnauthorizedAccessException($"Wrong password for {name} on {host}.");
            }

            string Value(string key) => values.TryGetValue(key, out var value) ? value : string.Empty;
            return new CharacterData(int.Parse(Value("Level"), CultureInfo.InvariantCulture),
                long.Parse(Value("Gold"), CultureInfo.InvariantCulture), Value("Class"), Value("Guild"), Value("ALU"));
        }
    }
}
