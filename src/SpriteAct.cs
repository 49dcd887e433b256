using System.Collections.Generic;

// The study assistant's queue of things to say and do.
public class SpriteAct
{
	public class SpriteEvent
	{
		// The Animator state to play.
		public string ActionName;
		// The line to show; %nickname% and %title% are filled in by the study screen.
		public string Words;
		public int Priority;
	}

	// Event name, Animator state, line.
	static readonly string [,] EVENT_LIST = {
		{"Welcome", "Hello", "%nickname%，你好！今天也一起加油背单词吧！"},
		{"Break1", "Rest", "%nickname%，你去哪儿啦？我在这里等你回来。"},
		{"Break2", "Rest", "休息好了吗？准备好了我们就继续吧！"},
		{"Break3", "Rest", "学累了就歇一歇，回来别忘了我哦。"},
		{"Break4", "Rest", "计时已经暂停，回来后点确定就能接着学。"},
		{"Tired1", "Tired", "是不是有点累了？伸个懒腰再继续吧。"},
		{"Tired2", "Tired", "速度慢下来了，喝口水提提神！"},
		{"Tired3", "Tired", "%nickname%，打起精神来，胜利就在前方！"},
		{"Tired4", "Tired", "累了就闭眼休息一分钟，效果会更好哦。"},
		{"TiredShort1", "Think", "错得有点多，别着急，慢慢来。"},
		{"TiredShort2", "Think", "先看清楚再作答，正确率会更高哦。"},
		{"TiredShort3", "Think", "难词多记几遍就好了，我相信你！"},
		{"StudyHard30", "Cheer", "今天已经认真学习30分钟了，真棒！"},
		{"StudyHard60", "Cheer", "学习满一小时啦，不愧是%title%！"},
		{"StudyHard120", "Cheer", "坚持学习两小时，%nickname%就是学习达人！"},
		{"StudyHard500", "Cheer", "已经练习了这么多次，功夫不负有心人！"},
	};

	static List<SpriteEvent> EventQueue = new List<SpriteEvent>();

	public static void AddEvent(string name, int priority)
	{
		for (int i = 0; i < EVENT_LIST.GetLength(0); i ++) {
			if (EVENT_LIST[i, 0] == name) {
				SpriteEvent se = new SpriteEvent();
				se.ActionName = EVENT_LIST[i, 1];
				se.Words = EVENT_LIST[i, 2];
				se.Priority = priority;
				EventQueue.Add(se);
				return;
			}
		}
		Global.Warn("SpriteAct unknown event: " + name);
	}

	// Takes the queued event of highest priority, the oldest first; null when none is queued.
	public static SpriteEvent GetAct()
	{
		SpriteEvent next = null;
		foreach (SpriteEvent se in EventQueue) {
			if (next == null || se.Priority > next.Priority) {
				next = se;
			}
		}
		if (next != null) {
			EventQueue.Remove(next);
		}
		return next;
	}
}
