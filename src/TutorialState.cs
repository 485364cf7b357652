/// <summary>
/// Done is -1, so NotStarted is zero and the default, and FirstTutorial through EighthTutorial run
/// from one to eight.
/// </summary>
public enum TutorialState {
	Done = -1,
	NotStarted,
	FirstTutorial,
	SecondTutorial,
	ThirdTutorial,
	FourthTutorial,
	FifthTutorial,
	SixthTutorial,
	SeventhTutorial,
	EighthTutorial,
}
