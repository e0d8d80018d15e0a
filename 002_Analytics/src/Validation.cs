/// <summary>
/// Checks user-entered usernames, guild search terms and guild names through the same steps. Each
/// input is first rejected if FUtil.Valid fails. Emoji are then stripped, and matches of
/// WhitespaceContraction are replaced with one space. An empty or whitespace-only result is
/// rejected, and length limits are applied last. The string is passed by ref, so callers get the
/// sanitized text back even when the returned status is not Valid.
/// </summary>
public class Validation {	public const int MinGuildNameLength = 3;
	public const int MaxGuildNameLength = 30;

	public enum ValidationStatus {
		Valid,
		InvalidString,
		TooShort,
		TooLong
	}

	/// <summary>
	/// Names accepted by FUtil.IsDefaultUserName skip both length checks. Other names need 3 to 24
	/// characters, so a 25-character name returns TooLong.
	/// </summary>
	public static ValidationStatus ValidateAndSanitizeUsername(ref string username) {
		if(!FUtil.Valid(username))
			return ValidationStatus.InvalidString;
		
		// Sanitizing runs before the empty and whitespace checks, so text that sanitizing reduces
		// to nothing returns InvalidString.
		username = FUtil.StripEmoji(username);
		username = CommonExpressions.WhitespaceContraction.Replace(username, " ");
		
		if(username == string.Empty || CommonExpressions.OnlyWhitespace.IsMatch(username))
			return ValidationStatus.InvalidString;
		
		if(!FUtil.IsDefaultUserName(username)) {
			if(username.Length < 3)
				return ValidationStatus.TooShort;
			else if(username.Length >= 25) //We decided to set this limit at 24 characters in meetings
				return ValidationStatus.TooLong;
		}

		return ValidationStatus.Valid;
	}

	/// <summary>
	/// Only the 3-character minimum applies here, and search terms have no upper length limit.
	/// </summary>
	public static ValidationStatus ValidateAndSanitizeGuildSearchTerm(ref string searchTerm) {
		if(!FUtil.Valid(searchTerm))
			return ValidationStatus.InvalidString;
		
		searchTerm = FUtil.StripEmoji(searchTerm);
		searchTerm = CommonExpressions.WhitespaceContraction.Replace(searchTerm, " ");
		
		if(searchTerm == string.Empty || CommonExpressions.OnlyWhitespace.IsMatch(searchTerm))
			return ValidationStatus.InvalidString;
		
		if(searchTerm.Length < 3)
			return ValidationStatus.TooShort;

		return ValidationStatus.Valid;
	}

	public static ValidationStatus ValidateAndSanitizeGuildName(ref string guildName) {
		if(!FUtil.Valid(guildName))
			return ValidationStatus.InvalidString;
		
		guildName = FUtil.StripEmoji(guildName);
		guildName = CommonExpressions.WhitespaceContraction.Replace(guildName, " ");
		
		if(guildName == string.Empty || CommonExpressions.OnlyWhitespace.IsMatch(guildName))
			return ValidationStatus.InvalidString;
		
		// Both bounds are inclusive: names of 3 or 30 characters pass, while a 31-character name
		// returns TooLong.
		if(guildName.Length < MinGuildNameLength) {
			return ValidationStatus.TooShort;
		} else if(guildName.Length > MaxGuildNameLength) {
			return ValidationStatus.TooLong;
		}

		return ValidationStatus.Valid;
	}
}
