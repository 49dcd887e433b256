using System.Collections.Generic;

// The order in which a round's words are asked; a word answered wrong comes back after the others.
public static class WordSort
{
	static AppData.LessonInfo Lesson = null;
	static List<int> WordQueue = new List<int>();
	// The last answer of each word asked in this round.
	static Dictionary<int, bool> LastResult = new Dictionary<int, bool>();

	// Starts a round over AppData.StudyWordList in its order.
	public static void InitWord(AppData.LessonInfo lesson, int engine)
	{
		Lesson = lesson;
		WordQueue.Clear();
		WordQueue.AddRange(AppData.StudyWordList);
		LastResult.Clear();
	}

	// The next word id, or 0 when the round is over.
	public static int GetNextWord()
	{
		if (WordQueue.Count == 0) {
			return 0;
		}
		int wordId = WordQueue[0];
		WordQueue.RemoveAt(0);
		return wordId;
	}

	public static void SetResult(int wordId, bool right)
	{
		AppData.LessonInfo.TinyWordInfo twi = Lesson.WordList.Find(w => w.WordId == wordId);
		if (twi == null) {
			twi = new AppData.LessonInfo.TinyWordInfo();
			twi.WordId = wordId;
			Lesson.WordList.Add(twi);
		}
		if (right) {
			twi.RightTimes ++;
		}
		else {
			twi.WrongTimes ++;
			if (!WordQueue.Contains(wordId)) {
				WordQueue.Add(wordId);
			}
			if (!Lesson.DifficultVocabulary.Contains(wordId)) {
				Lesson.DifficultVocabulary.Add(wordId);
			}
		}
		LastResult[wordId] = right;
	}

	public static bool IsWordRemember(int wordId)
	{
		bool right;
		return LastResult.TryGetValue(wordId, out right) && right;
	}
}
