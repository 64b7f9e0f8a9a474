// The task a TrainingElement stands for in a training objective.
public enum TrainingElementType
{
	finishElement,
	collectElement,
	touchElement,
	failElement,
	destroyElement,
	intimidateElement
}
