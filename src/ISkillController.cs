/// <summary>
/// A parameterless SkillHandler delegate, and an interface whose Play method receives one.
/// </summary>
public delegate void SkillHandler();

public interface ISkillController {
    void Play(SkillHandler m);
}
