#if UNITY_EDITOR || UNITY_ANDROID

namespace AdColony
{
	public enum AdOrientationType
	{
		AdColonyOrientationPortrait,
		AdColonyOrientationLandscape,
		AdColonyOrientationAll
	}

	public enum AdMetadataGenderType
	{
		Unknown = 0,
		Male,
		Female
	}
	
	public enum AdMetadataMaritalStatusType
	{
		Unknown = 0,
		Single,
		Married
	}

	public enum AdMetadataEducationLevelType
	{
		Unknown = 0,
		GradeSchool,
		SomeHighSchool,
		HighSchool,
		SomeCollege,
		AssociateDegree,
		BachelorDegree,
		GraduateDegree
	}

	public enum AdsIAPEngagementType
	{
		AdColonyIAPEngagementEndCard = 0,
		AdColonyIAPEngagementOverlay = 1
	}
}
#endif
