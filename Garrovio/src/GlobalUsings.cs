// The studio framework reaches every file of the game, as it did in the Unity project.
global using Common.Utils;
global using Common.Signal;
global using Common.Query;
global using Common.Extensions;
global using Common.Fsm;
global using Common.Fsm.Action;
global using Garneto;
// Unqualified Random is Unity's everywhere; the framework's Random is written in full.
global using Random = UnityEngine.Random;
// The global-namespace files reach the game's audio without importing Garrovio.
global using AudioPlayer = Garrovio.AudioPlayer;
global using SFX = Garrovio.SFX;
