// The game files read the game settings as GameDefinition, the main component static property.
global using static PRIDALIN.ArenaStars.ArenaStars;
