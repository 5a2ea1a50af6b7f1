// The studio framework reaches every file of the game, as it did in the Unity project.
global using Common.Utils;
global using Common.Signal;
global using Common.Query;
global using Common.Extensions;
global using Common.Fsm;
global using Common.Fsm.Action;
