using System;

/// <summary>
/// Entry of Subtitles.m_characters. Nothing reads an entry: dialog portraits come from
/// CharacterDialog.CharacterList by the speaker's name.
/// </summary>
[Serializable]
public class SubtitleCharacter
{
}
