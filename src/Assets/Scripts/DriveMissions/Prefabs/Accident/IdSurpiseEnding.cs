// The kinds of surprise ending, each with its HUD icon in SurpriseEndingContainer.
public enum IdSurpiseEnding
{
	FireHydrant,
	ManureTruck,
	Pool_WaterTile,
	tree,
	CarTransporter
}
