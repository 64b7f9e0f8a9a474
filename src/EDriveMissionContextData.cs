// Keys of GameManager's drive mission context (Hashtable).
public enum EDriveMissionContextData
{
	eSelectedPatrol,
	eCurrentDistrict,
	eDriveMissionConfig,
	eTallyDescriptionText
}
