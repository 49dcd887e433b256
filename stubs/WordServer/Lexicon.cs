// Stands in for the word server's word database: books, lessons, words and memory aids read from the lexicon file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace WordServer
{
    public class Lexicon
    {
        public class Book
        {
            public int BookId;
            public string BookName;
        }

        public class Lesson
        {
            public int BookId;
            public int LessonId;
            public string LessonName;
            public List<int> Words = new List<int>();
        }

        public class Sentence
        {
            public int SenId;
            public string Eng;
            public string Chn;
        }

        public class Word
        {
            public int WordId;
            public string Text;
            public string IpaUk;
            public string IpaUs;
            public string Explain;
            public List<Sentence> Sentences = new List<Sentence>();
        }

        public readonly Dictionary<int, Book> Books = new Dictionary<int, Book>();
        public readonly List<Lesson> Lessons = new List<Lesson>();
        public readonly Dictionary<int, Word> Words = new Dictionary<int, Word>();
        public readonly Dictionary<int, Sentence> Sentences = new Dictionary<int, Sentence>();
        // Memory aids of the lexicon: id → times used.
        public readonly Dictionary<int, int> MemUsed = new Dictionary<int, int>();

        public Lexicon(string path)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
                JsonElement root = doc.RootElement;
                foreach (JsonElement b in root.GetProperty("books").EnumerateArray()) {
                    Book book = new Book { BookId = b.GetProperty("book_id").GetInt32(), BookName = Str(b, "book_name") };
                    Books[book.BookId] = book;
                }
                foreach (JsonElement l in root.GetProperty("lessons").EnumerateArray()) {
                    Lesson lesson = new Lesson {
                        BookId = l.GetProperty("book_id").GetInt32(),
                        LessonId = l.GetProperty("lesson_id").GetInt32(),
                        LessonName = Str(l, "lesson_name")
                    };
                    if (l.TryGetProperty("words", out JsonElement ws)) {
                        foreach (JsonElement w in ws.EnumerateArray()) {
                            lesson.Words.Add(w.GetInt32());
                        }
                    }
                    Lessons.Add(lesson);
                }
                foreach (JsonElement w in root.GetProperty("words").EnumerateArray()) {
                    Word word = new Word {
                        WordId = w.GetProperty("word_id").GetInt32(),
                        Text = Str(w, "word"),
                        IpaUk = Str(w, "ipauk"),
                        IpaUs = Str(w, "ipaus"),
                        Explain = Str(w, "explain")
                    };
                    if (w.TryGetProperty("sentences", out JsonElement ss)) {
                        foreach (JsonElement s in ss.EnumerateArray()) {
                            Sentence sen = new Sentence { SenId = s.GetProperty("sen_id").GetInt32(), Eng = Str(s, "eng"), Chn = Str(s, "chn") };
                            word.Sentences.Add(sen);
                            Sentences[sen.SenId] = sen;
                        }
                    }
                    if (w.TryGetProperty("mems", out JsonElement ms)) {
                        foreach (JsonElement m in ms.EnumerateArray()) {
                            int used = m.TryGetProperty("used", out JsonElement u) && u.ValueKind == JsonValueKind.Number ? u.GetInt32() : 0;
                            MemUsed[m.GetProperty("mem_id").GetInt32()] = used;
                        }
                    }
                    Words[word.WordId] = word;
                }
            }
        }

        public Lesson FindLesson(int bookId, int lessonId)
        {
            foreach (Lesson l in Lessons) {
                if (l.BookId == bookId && l.LessonId == lessonId) {
                    return l;
                }
            }
            return null;
        }

        private static string Str(JsonElement e, string name)
        {
            if (e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String) {
                return v.GetString();
            }
            return string.Empty;
        }
    }
}
