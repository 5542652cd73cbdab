/*
 * Defines the script engine's article types, which turn a parsed script's dictionaries into typed
 * nodes and back, plus loading of stored audio and a masked binary container. Every article class
 * has a lazily created shared Instance. Its Parse checks the article key against the class's own
 * name and returns either a new, filled object or null, where null means the dictionary belongs to
 * another type. ToHash writes the same keys back out, and most types pass their children through
 * ToChildrenHash. AudioResource stores and locates files through DownloadClient once SetConfig has
 * run. CipherLoader writes a header, a random key, a length and an XOR-masked payload, and reads
 * that layout back; the mask depends on a static Seed that all loaders share.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

namespace ScriptEngine{
/// <summary>
/// 選択肢を行う記事のうち、ユーザが実際に選択したもの。
/// </summary>
public class ArticleChoice : Article
{
    // クラス名 
    private const string CLASS_NAME = "choice";
    // キー「テキスト」 
    private const string TEXT_KEY = "text";
    // キー「image」 
    private const string IMAGE_KEY = "image";
    // キー「パーティクル」 
    private const string PARTICLE_KEY = "particle";
    // キー「point」 
    private const string POINT_KEY = "point";
    // キー「遷移先のシート」 
    private const string SHEET_KEY = "to_sheet";
    // キー「次のシート検索位置」 
    private const string NEXT_SHEET_KEY = "to_next_sheet";
    // キー「遷移先のlabel」 
    private const string LABEL_KEY = "to_label";
    // 唯一のインスタンス 
    private static ArticleChoice _Instance = null;

    /// <summary>
    /// 選択肢のテキストプロパティ。
    /// </summary>
    /// <value>The text.</value>
    public string Text { get; set; }

    /// <summary>
    /// 選択肢の画像。
    /// </summary>
    /// <value>The image.</value>
    public string Image { get; set; }

    /// <summary>
    /// パーティクルファイル名。
    /// </summary>
    /// <value>The particle.</value>
    public string Particle { get; set; }

    /// <summary>
    /// 選択肢毎に与えられた加点ポイント。
    /// </summary>
    /// <value>The point.</value>
    public int Point { get; set; }

    /// <summary>
    /// 遷移先シート。
    /// </summary>
    /// <value>The index.</value>
    public int ToSheet { get; set; }

    /// <summary>
    /// 次のシート検索位置。
    /// </summary>
    /// <value>The index.</value>
    public int ToNextSheet { get; set; }

    /// <summary>
    /// 遷移先label。Labelクラス内のLabelに対応。
    /// </summary>
    /// <value>The label.</value>
    public string ToLabel { get; set; }

    /// <summary>
    /// The instance is created on first read. Parse never fills this shared object and always
    /// returns a new one, so the shared instance holds no parsed data of its own.
    /// </summary>
    public static ArticleChoice Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleChoice();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        // A missing article key, or one that names another class, gives null. The value is
        // compared through ToString, so any stored object whose text is "choice" matches.
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // Text is the only required field. Without the text key no choice is built; image,
        // particle, point, sheets and label are read whether or not their keys are present.
        if(!d.ContainsKey(TEXT_KEY)){
            return null;
        }
        // A choice reads no units from the dictionary, and ToHash writes no units key for it
        // either.
        ArticleChoice article = new ArticleChoice(){
            Text = Unit.StringParse(d,TEXT_KEY),
            Image = Unit.StringParse(d,IMAGE_KEY),
            Particle = Unit.StringParse(d,PARTICLE_KEY),
            Point = Unit.IntParse(d,POINT_KEY),
            ToSheet = Unit.IntParse(d,SHEET_KEY),
            ToLabel = Unit.StringParse(d,LABEL_KEY),
            ToNextSheet = Unit.IntParse(d,NEXT_SHEET_KEY)
        };
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        // If Text is null, the title is "[choice] " with nothing after it, because string
        // concatenation treats null as empty.
        return "[choice] " + Text;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        // Every field is written under the same key Parse reads, including null strings and zero
        // ints. Point and the two sheet values are stored as boxed ints.
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(TEXT_KEY, Text);
        d.Add(IMAGE_KEY, Image);
        d.Add(PARTICLE_KEY, Particle);
        d.Add(POINT_KEY, Point);
        d.Add(SHEET_KEY, ToSheet);
        d.Add(NEXT_SHEET_KEY, ToNextSheet);
        d.Add(LABEL_KEY, ToLabel);
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 選択肢を行う記事。
/// </summary>
public class ArticleSelector : Article
{
    /// <summary>
    /// The text the article key must hold for Parse to accept a dictionary as a selector.
    /// </summary>
    private const string CLASS_NAME = "selector";
    private const string STYLE_KEY = "style";
    private const string BEGIN_KEY = "begin";
    private const string PREFAB_KEY = "prefab";
    private static ArticleSelector _Instance = null;
    /// <summary>
    /// ToHash stores Style as the enum value itself, not as its name; Parse reads it back through
    /// Unit.EnumParse.
    /// </summary>
    public SelectorStyleType Style { get; set; }
    public string BeginLabel { get; set; }
    public string Prefab { get; set; }

    public static ArticleSelector Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleSelector();
            }
            return _Instance;
        }
    }
    
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // This type reads the units key with the dictionary indexer and does not check for it
        // first. A selector dictionary must therefore carry that key, or the indexer throws
        // KeyNotFoundException. A value that is not a List<object> reaches RetrieveUnits as null.
        ArticleSelector article = new ArticleSelector();
        article.Style = Unit.EnumParse<SelectorStyleType>(d,STYLE_KEY);
        article.BeginLabel = Unit.StringParse(d,BEGIN_KEY);
        article.Prefab = Unit.StringParse(d,PREFAB_KEY);
        article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[selector]";
    }
    
    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(STYLE_KEY, Style);
        d.Add(BEGIN_KEY, BeginLabel);
        d.Add(PREFAB_KEY, Prefab);
        // The children are written through ToChildrenHash, so the units that GetChoice later
        // indexes go out together with the selector.
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }

    /// <summary>
    /// 指定したインデックスの選択肢を、ArticleChoice型で返す。
    /// 失敗した場合はnull。
    /// </summary>
    /// <returns>The choice.</returns>
    /// <param name="index">Index.</param>
    public ArticleChoice GetChoice(int index){
        // Bounds check: with three units, indices 0 to 2 pass, while -1 or 3 return null instead
        // of throwing.
        if(index < 0 || Units.Count <= index){
            return null;
        }
        // The as cast gives null when the unit at that index is another Article type. A null
        // result therefore covers both an out-of-range index and a unit that is not a choice.
        return Units[index] as ArticleChoice;
    }
}
}


namespace ScriptEngine{

/// <summary>
/// 会話を行う記事。
/// </summary>
public class ArticleText : Article
{
    private const string CLASS_NAME = "text";
    private const string SPEAKER_KEY = "speaker";
    private const string MESSAGE_KEY = "message";
    private static ArticleText _Instance = null;

    /// <summary>
    /// 話し手。
    /// </summary>
    /// <value>The speaker.</value>
    public string Speaker { get; set; }

    /// <summary>
    /// 会話。
    /// </summary>
    /// <value>The message.</value>
    public string Message { get; set; }

    public static ArticleText Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleText();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // As with the selector, the units key is read without checking for it first, so a text
        // dictionary that lacks it throws KeyNotFoundException from the indexer.
        ArticleText article = new ArticleText();
        article.Speaker = Unit.StringParse(d,SPEAKER_KEY);
        article.Message = Unit.StringParse(d,MESSAGE_KEY);
        article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        // The title shows only the message; the speaker is left out.
        return "[text] " + this.Message;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(SPEAKER_KEY, this.Speaker);
        d.Add(MESSAGE_KEY, this.Message);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }

    /// <summary>
    /// 浅いクローンを生成する。
    /// </summary>
    /// <returns>The shallow.</returns>
    public ArticleText CloneShallow(){
        // Only Speaker and Message are copied. The original's children are not carried over to the
        // clone.
        ArticleText cloned = new ArticleText(){
            Speaker = this.Speaker,
            Message = this.Message,
        };
        return cloned;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 画像に関する記事。
/// </summary>
public class ArticleImage : Article
{
    private const string CLASS_NAME = "image";
    private const string URL_KEY = "url";
    private const string NAME_KEY = "name";
    private static ArticleImage _Instance = null;

    /// <summary>
    /// 画像を取得するURL。
    /// </summary>
    /// <value>The URL.</value>
    public string Url { get; set; }

    /// <summary>
    /// 名称。
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    public static ArticleImage Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleImage();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // As with the text type, the units key is read through the indexer and must be present.
        ArticleImage article = new ArticleImage();
        article.Url = Unit.StringParse(d,URL_KEY);
        article.Name = Unit.StringParse(d,NAME_KEY);
        article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        // The title shows Name; Url is not included.
        return "[image] " + Name;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(URL_KEY, Url);
        d.Add(NAME_KEY, Name);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }

    /// <summary>
    /// 浅いクローンを生成する。
    /// </summary>
    /// <returns>The shallow.</returns>
    public ArticleImage CloneShallow(){
        // Only Url and Name are copied to the clone; the children stay with the original.
        ArticleImage cloned = new ArticleImage(){
            Url = Url,
            Name = Name,
        };
        return cloned;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 音源に関する記事。
/// </summary>
public class ArticleSound : Article
{
    private const string CLASS_NAME = "sound";
    private const string URL_KEY = "url";
    private const string NAME_KEY = "name";
    private static ArticleSound _Instance = null;

    /// <summary>
    /// 音源を取得するURL。
    /// </summary>
    /// <value>The URL.</value>
    public string Url { get; set; }

    /// <summary>
    /// 名称。
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    public static ArticleSound Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleSound();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        ArticleSound article = new ArticleSound();
        article.Url = Unit.StringParse(d,URL_KEY);
        article.Name = Unit.StringParse(d,NAME_KEY);
        // Here the units key is optional. A sound dictionary without it still parses, and
        // RetrieveUnits is skipped.
        if(d.ContainsKey(UNITS_KEY)){
            article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        }
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[sound] " + Name;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(URL_KEY, Url);
        d.Add(NAME_KEY, Name);
        // ToHash writes the units key even when Parse found none to read.
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// カメラ制御を行う記事をパースするクラス。
/// </summary>
public class ArticleCamera : Article
{
    private const string CLASS_NAME = "camera";
    private static ArticleCamera _Instance = null;

    public static ArticleCamera Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleCamera();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
        || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // A camera article has no fields of its own; it carries only optional child units.
        ArticleCamera article = new ArticleCamera();
        if(d.ContainsKey(UNITS_KEY)){
            article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        }
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[camera]";
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 音源を再生する箇所。
/// </summary>
public class ArticlePlayer : Article
{
    private const string CLASS_NAME = "player";
    private static ArticlePlayer _Instance = null;

    public static ArticlePlayer Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticlePlayer();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
        || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // Like the camera, a player article holds only optional children and no fields of its own.
        ArticlePlayer article = new ArticlePlayer();
        if(d.ContainsKey(UNITS_KEY)){
            article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        }
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[player]";
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 動画に関する記事。
/// </summary>
public class ArticleMovie : Article
{
    private const string CLASS_NAME = "movie";
    private const string NAME_KEY = "name";
    private static ArticleMovie _Instance = null;
    public string Name { get; set; }

    public static ArticleMovie Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleMovie();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // A movie reads no units, and ToHash writes none, so Name is its only content.
        ArticleMovie article = new ArticleMovie(){
            Name = Unit.StringParse(d,NAME_KEY),
        };
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[movie] " + Name;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(NAME_KEY, Name);
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// Prefabに関する記事。
/// </summary>
public class ArticlePrefab : Article
{
    private const string CLASS_NAME = "prefab";
    private const string URI_KEY = "uri";
    private static ArticlePrefab _Instance = null;
    public string Uri { get; set; }

    public static ArticlePrefab Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticlePrefab();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
        || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        ArticlePrefab article = new ArticlePrefab();
        article.Uri = Unit.StringParse(d,URI_KEY);
        // Uri is read first, and children are added only when the units key is present.
        if(d.ContainsKey(UNITS_KEY)){
            article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        }
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[prefab] " + Uri;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(URI_KEY, Uri);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// Animationに関する記事。
/// </summary>
public class ArticleAnimation : Article
{
    private const string CLASS_NAME = "animation";
    /// <summary>
    /// This key is protected rather than private, so the derived article type reads and writes its
    /// uri under the same key.
    /// </summary>
    protected const string URI_KEY = "uri";
    private static ArticleAnimation _Instance = null;
    public string Uri { get; set; }

    public static ArticleAnimation Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleAnimation();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
        || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        ArticleAnimation article = new ArticleAnimation();
        article.Uri = Unit.StringParse(d,URI_KEY);
        if(d.ContainsKey(UNITS_KEY)){
            article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        }
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[animation] " + Uri;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(URI_KEY, Uri);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}


namespace ScriptEngine{

/// <summary>
/// Live2Dの動作に関する記事。
/// </summary>
public class ArticleLive2D : ArticleAnimation
{
    /// <summary>
    /// This type checks for its own class name. The base animation Parse therefore rejects these
    /// dictionaries, and this Parse rejects plain animation dictionaries.
    /// </summary>
    private const string CLASS_NAME = "live2d";
    private const string TEXTURE_KEY = "texture";
    private const string FACE_MOTION_KEY = "face_motion";
    private const string BODY_MOTION_KEY = "body_motion";
    private static ArticleLive2D _Instance = null;
    public string Texture { get; set; }
    public string FaceMotion { get; set; }
    public string BodyMotion { get; set; }

    public static ArticleLive2D Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleLive2D();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
        || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        ArticleLive2D article = new ArticleLive2D();
        // Uri is stored under the key inherited from ArticleAnimation, so both types keep the uri
        // under the same name.
        article.Uri = Unit.StringParse(d,URI_KEY);
        article.Texture = Unit.StringParse(d,TEXTURE_KEY);
        article.FaceMotion = Unit.StringParse(d,FACE_MOTION_KEY);
        article.BodyMotion = Unit.StringParse(d,BODY_MOTION_KEY);
        if(d.ContainsKey(UNITS_KEY)){
            article.RetrieveUnits(d[UNITS_KEY] as List<System.Object>);
        }
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[live2d] " + Uri;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        // Only the article and uri keys are always written. Texture and the two motions appear
        // only when they are non-null, unlike the other types, which also write null values.
        var d = new Dictionary<string,object>(){
            {ARTICLE_KEY, CLASS_NAME},
            {URI_KEY, Uri}
        };
        if( Texture != null ){
            d[TEXTURE_KEY] = Texture;
        }
        if( FaceMotion != null ){
            d[FACE_MOTION_KEY] = FaceMotion;
        }
        if( BodyMotion != null ){
            d[BODY_MOTION_KEY] = BodyMotion;
        }
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }

    /// <summary>
    /// Compares the four strings by value with ==; children are not compared. The argument must not
    /// be null, because reading a.Uri on null throws NullReferenceException.
    /// </summary>
    public bool IsEquals(ArticleLive2D a){
        return this.Uri == a.Uri && this.Texture == a.Texture &&
            this.FaceMotion == a.FaceMotion && this.BodyMotion == a.BodyMotion; 
    }
}
}

namespace ScriptEngine{

/// <summary>
/// ピースに関する記事。
/// </summary>
public class ArticlePiece : ArticleBlock
{
    private const string CLASS_NAME = "piece";
    private static ArticlePiece _Instance = null;

    public static ArticlePiece Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticlePiece();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // Label uses the key inherited from ArticleBlock, so a piece and a block store their label
        // under the same name.
        ArticlePiece article = new ArticlePiece(){
            Label = Unit.StringParse(d,LABEL_KEY),
        };
        // Uses the RetrieveUnits overload that takes the whole dictionary and the key, rather than
        // a list already taken from the indexer.
        article.RetrieveUnits(d, UNITS_KEY);
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[piece] " + Label;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(LABEL_KEY, Label);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// ブロックに関する記事。
/// </summary>
public class ArticleBlock : Article
{
    private const string CLASS_NAME = "block";
    /// <summary>
    /// This key is protected so that ArticlePiece, which derives from this class, can write and
    /// read its label under the same key.
    /// </summary>
    protected const string LABEL_KEY = "label";
    private static ArticleBlock _Instance = null;
    public string Label { get; set; }

    public static ArticleBlock Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleBlock();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
            || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // A block needs only a matching article key. Label and children are read through the Unit
        // helper and the RetrieveUnits overload that takes the dictionary and the key.
        ArticleBlock article = new ArticleBlock(){
            Label = Unit.StringParse(d,LABEL_KEY),
        };
        article.RetrieveUnits(d, UNITS_KEY);
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        return "[block] " + Label;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(LABEL_KEY, Label);
        d.Add(UNITS_KEY, ToChildrenHash());
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// アラームに関する記事をパースするクラス。
/// </summary>
public class ArticleAlarm : Article
{
    private const string CLASS_NAME = "alarm";
    private const string SERVICEE_KEY = "service";
    private const string URI_KEY = "uri";
    private static ArticleAlarm _Instance = null;
    public string Service { get; set; }
    public string Uri { get; set; }

    public static ArticleAlarm Instance{ 
        get{ 
            if(_Instance == null){
                _Instance = new ArticleAlarm();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Parse the specified d.
    /// </summary>
    /// <param name="d">D.</param>
    public override Article Parse(Dictionary<string,System.Object> d){
        if(!d.ContainsKey(ARTICLE_KEY)
        || d[ARTICLE_KEY].ToString() != CLASS_NAME){
            return null;
        }
        // An alarm reads no units. Only service and uri are kept, and ToHash writes back those two
        // keys alone.
        ArticleAlarm article = new ArticleAlarm(){
            Service = Unit.StringParse(d,SERVICEE_KEY),
            Uri = Unit.StringParse(d,URI_KEY),
        };
        return article;
    }

    /// <summary>
    /// Tos the title.
    /// </summary>
    /// <returns>The title.</returns>
    public override string ToTitle(){
        // The title shows the service, not the uri.
        return "[alarm] " + Service;
    }

    /// <summary>
    /// Tos the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    public override Dictionary<string,object> ToHash(){
        Dictionary<string,object> d = new Dictionary<string,object>();
        d.Add(ARTICLE_KEY, CLASS_NAME);
        d.Add(SERVICEE_KEY, Service);
        d.Add(URI_KEY, Uri);
        return d;
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 音源の保存と読み込み。
/// </summary>
public class AudioResource
{
    // ログ
    private Log _Log = Log.Singleton();
    /// <summary>
    /// Set only by SetConfig, and used by both Save and Load. If either runs before SetConfig, the
    /// call on a null client throws; the catch block logs that and Load returns null.
    /// </summary>
    private DownloadClient _Client;
    /// <summary>
    /// Holds the request from the most recent Load, so the next Load can dispose it before starting
    /// another.
    /// </summary>
    private UnityEngine.WWW _Www;
    
    public AudioResource()
    {
    }

    /// <summary>
    /// コンフィグを設定する。
    /// </summary>
    /// <param name="config">Config.</param>
    public void SetConfig(Config config)
    {
        // The config argument is not read here; the client always comes from DownloadClient's
        // singleton.
        _Client = DownloadClient.Singleton();
    }

    /// <summary>
    /// バイナリイメージをファイルに保管する。
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="bytes">Bytes.</param>
    public void Save(string name, byte[] bytes)
    {
        try{
            // A failure is only logged through the Log's Error setter and is not rethrown, so the
            // caller gets no sign that the save failed.
            _Client.Save(name, bytes);
        }catch(Exception e){
            _Log.Error = "AudioDownload.Save(): err=" + e.Message + " stack=" + e.StackTrace;
        }
    }

    /// <summary>
    /// 音源をロードする。
    /// </summary>
    /// <param name="name">Name.</param>
    public UnityEngine.AudioClip Load(string name)
    {
        try{
            // Disposes the previous request before making a new one, so at most one WWW is held by
            // this object at a time.
            if(_Www != null){
                _Www.Dispose();
            }
            string path = _Client.GetPath(name);
            // If no file exists at the client's path, the method returns null without logging
            // anything.
            if(!System.IO.File.Exists(path)){
                return null;
            }
            string url = System.Uri.EscapeUriString("file://" + path);
            _Www = new UnityEngine.WWW(url);
            return _Www.GetAudioClipCompressed();
        }catch(Exception e){
            _Log.Error = "AudioDownload.Load(): name=" + name + " err=" + e.Message + " stack=" + e.StackTrace;
            return null;
        }
    }
}
}

namespace ScriptEngine{

/// <summary>
/// 暗号化されたデータを読み書きするローダー。
/// </summary>
public class CipherLoader
{
    // ローダー初期化文字列
    public const string HEADER = "VS4C";

    // ハッシュ算出時に利用するシード
    private const string DEFAULT_SEED = "DEFAULT_SEED_PLACEHOLDER";
    /// <summary>
    /// Static, so every CipherLoader shares one seed. GenerateHash reads it on each call, so Decode
    /// must see the same seed that was in effect at Encode, or the mask will differ.
    /// </summary>
    private static string _Seed = DEFAULT_SEED;
    /// <summary>
    /// Eight random bytes per archive, written unmasked right after the header.
    /// </summary>
    private const int KEY_LENGTH = 8;
    /// <summary>
    /// One SHA1 object per loader, reused for each GenerateHash call on that loader.
    /// </summary>
    private SHA1 _Sha1 = new SHA1CryptoServiceProvider();
    // ログ
    private Log _Log = Log.Singleton();

    public static string Seed{
        get{
            return _Seed;
        }
        set{
            // The setter takes effect only while the seed still equals the default. The first
            // assignment appends a fixed suffix to the value, and every later assignment is
            // ignored.
            if(_Seed == DEFAULT_SEED){
                _Seed = value + ".SEED_SUFFIX_PLACEHOLDER";
            }
        }
    }

    private byte[] HeaderBytes{
        get{
            // The header's four ASCII characters encode to four UTF-8 bytes, which is why Decode
            // can read HEADER.Length bytes to get it.
            return System.Text.Encoding.UTF8.GetBytes( HEADER );
        }
    }

    /// <summary>
    /// 指定のストリームから、暗号化されていたデータを読み込み、
    /// 復号したバイト列を返す。
    /// </summary>
    /// <param name="stream">Stream.</param>
    public byte[] Decode(Stream stream)
    {
        BinaryReader reader = null;
        try{
            // Decoding always starts from the stream's beginning, so the stream must support
            // seeking. A stream that cannot seek throws here, and Decode returns null.
            stream.Seek(0, SeekOrigin.Begin);
            reader = new BinaryReader(stream);
            byte[] headerBytes = reader.ReadBytes(HEADER.Length);
            // A header mismatch returns null without logging. The finally block still closes the
            // reader.
            if(HEADER != System.Text.Encoding.UTF8.GetString(headerBytes) ){
                return null;
            }
            byte[] key = reader.ReadBytes(KEY_LENGTH);
            // The mask is the 20-byte SHA1 of the seed's UTF-8 bytes followed by the eight key
            // bytes.
            byte[] filter = GenerateHash(key);
            // A truncated stream makes ReadInt32 throw EndOfStreamException, which gives null. A
            // negative length makes ReadBytes throw, which also gives null. A length past the end
            // returns only the bytes that remain.
            int length = reader.ReadInt32();
            byte[] bytes = reader.ReadBytes(length);
            // XOR with the same mask undoes Encode's masking. Nothing checks the result, so a
            // different seed yields different bytes instead of an error.
            bytes = filterXor(bytes, filter);
            return bytes;
        }catch(Exception e){
            _Log.Error = "CipherLoader.Load(): err=" + e.Message + " stack" + e.StackTrace;
            return null;
        }finally{
            // Closing a BinaryReader also closes the stream passed in, so the caller cannot use
            // that stream after Decode.
            if(reader != null)reader.Close();
        }
    }

    /// <summary>
    /// 指定のストリームへアーカイブを書き込む。
    /// </summary>
    /// <param name="stream">Stream.</param>
    /// <param name="bytes">Bytes.</param>
    public bool Encode(Stream stream, byte[] bytes)
    {
        BinaryWriter writer = null;
        try{
            // The length is taken from the unmasked payload. Its four bytes are written unmasked
            // and read back by ReadInt32.
            byte[] lengthBytes = BitConverter.GetBytes(bytes.Length);
            writer = new BinaryWriter(stream);
            // The layout is 4 header bytes, 8 key bytes, 4 length bytes, then the payload. A
            // 100-byte payload therefore produces 116 bytes.
            writer.Write(HeaderBytes);
            // Each Encode draws a new key, so the same payload encodes differently every time. The
            // key is stored in the archive, so Decode needs only the shared seed.
            byte[] key = GenerateRandom(KEY_LENGTH);
            writer.Write(key);
            byte[] filter = GenerateHash(key);
            writer.Write(lengthBytes);
            // filterXor writes into the array it receives, so after Encode the caller's bytes
            // array holds the masked data, not the original.
            bytes = filterXor(bytes, filter);
            writer.Write(bytes);
            return true;
        }catch(Exception e){
            _Log.Error = "CipherLoader: " + e.Message;
            return false;
        }finally{
            // Closing the BinaryWriter also closes the target stream, whether Encode succeeded or
            // failed.
            if(writer != null)writer.Close();
        }
    }

    /// <summary>
    /// ランダムバイト系列の生成。
    /// </summary>
    /// <returns>The random.</returns>
    /// <param name="length">Length.</param>
    private byte[] GenerateRandom(int length){
        // A negative length gives an empty array instead of an exception from the array
        // constructor.
        var randomBytes = new byte[Math.Max(0, length)];
        using(var rand = new RNGCryptoServiceProvider()){
            rand.GetBytes(randomBytes);
        }
        return randomBytes;
    }

    /// <summary>
    /// ハッシュ生成。
    /// </summary>
    /// <returns>The hash.</returns>
    /// <param name="bytes">Bytes.</param>
    private byte[] GenerateHash(byte[] bytes){
        var list = new List<byte>();
        // The seed bytes come first and the key bytes second. Swapping that order changes every
        // hash, and existing archives would decode to different bytes.
        list.AddRange(System.Text.Encoding.UTF8.GetBytes(_Seed));
        list.AddRange(bytes);
        return _Sha1.ComputeHash(list.ToArray());
    }

    /// <summary>
    /// フィルタによりバイト列をXORマスクする。
    /// </summary>
    /// <returns>The xor.</returns>
    /// <param name="bytes">Bytes.</param>
    /// <param name="filter">Filter.</param>
    private byte[] filterXor(byte[] bytes, byte[] filter){
        // Applying the same filter twice gives back the original bytes, which is how Encode and
        // Decode share this one method.
        int length = bytes.Length;
        int fLength = filter.Length;
        // The mask repeats every fLength bytes. With the 20-byte SHA1 filter, byte 25 is XORed
        // with filter[25 % 20], which is filter[5].
        for(int i = 0; i < length; i++){
            // The XOR of two bytes always lies between 0 and 255, so Convert.ToByte cannot
            // overflow. The filter from GenerateHash always has 20 bytes, so the modulo never
            // divides by zero.
            bytes[i] = System.Convert.ToByte(bytes[i] ^ filter[i % fLength]); 
        }
        return bytes;
    }
}

}
