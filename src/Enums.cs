/*
 * Declares the game's shared enumerations for screen and transition modes, leech kinds, orb kinds,
 * spell kinds and wait modes. Only the wait-mode enum is internal.
 */
using System;

namespace Siphon_Spirit
{
    /// <summary>
    /// Members take implicit values from zero in declaration order, so inserting or reordering
    /// members renumbers those after them.
    /// </summary>
    public enum GameMode
    {
        CompanyScreen,
        LoadingScreen,
        IntroScreen,
        SaveFileScreen,
        MapScreen,
        Gameplay,
        WinScreen,
        OptionsScreen,
        CreditsScreen,
        CutsceneIn,
        CutsceneOut,
        ChangingModes,
        AlwaysOn
    }

    public enum LeechType
    {
        Miasma,
        Random,
        Chaser,
        Shadow
    }

    public enum OrbType
    {
        Player,
        Enemy,
        Heart,
        Selection,
        FreeEnergy,
        Turret,
        HealingOrb,
        Loading
    }

    public enum SpellType
    {
        Reveal,
        Shield,
        ShieldAbsorb,
        SummonSpirit,
        ShieldMirror,
        LeechDestroy,
        TimeStop,
        Conversion
    }

    /// <summary>
    /// Internal, so usable only within this assembly, unlike the public enums above.
    /// </summary>
    internal enum WaitMode
    {
        Time,
        Click,
        Inactive
    }
}
