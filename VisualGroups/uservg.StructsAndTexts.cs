/*
 * Holds the plain record types and the translated interface texts shared by the partial uservg
 * page. Six structs carry public fields only, with no methods or validation: call entries in
 * queues (one variant adds a disconnection time), per-campaign notification and display settings,
 * screen-queue settings, and agent rows. Five static string arrays hold the page texts in Dutch,
 * English, German, French and Italian, where one position means the same text in every language.
 * MAXTEXT is computed from the English array when the class is first initialised and gives its
 * highest valid index.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Security.Principal;
using System.Security.Policy;

public partial class uservg : System.Web.UI.Page
{
	/// <summary>
	/// Mutable value type with no constructor. A default instance has null strings, zero ints and
	/// DateTime.MinValue in starttime, so code that reads phone, queuename, calling or callingname
	/// must allow for null. As a struct it is copied on assignment and when passed by value, so
	/// setting a field on a copy leaves the original unchanged.
	/// </summary>
	public struct VISQUEUE
	{
		public int		queueid;
		public int		callid;
		public int		result;
		public string	phone;
		public DateTime	starttime;
		/// <summary>
		/// Nothing in the struct links queuenameid to queuename; whoever fills a record must set
		/// both, or they can describe different queues.
		/// </summary>
		public int		queuenameid;
		public string	queuename;
		public string	calling;
		public string	callingname;
		public int		campaignid;
	}

	/// <summary>
	/// Repeats all ten VISQUEUE fields in the same order and adds disconnectiontime, but it is a
	/// separate type with no conversion between the two. Turning a VISQUEUE into a MISQUEUE means
	/// copying each field by hand, and any field added to one struct must be added to the other to
	/// keep them in step.
	/// </summary>
	public struct MISQUEUE
	{
		public int		queueid;
		public int		callid;
		public int		result;
		public string	phone;
		public DateTime	starttime;
		public int		queuenameid;
		public string	queuename;
		public string	calling;
		public string	callingname;
		public int		campaignid;
		/// <summary>
		/// Stays DateTime.MinValue unless set. On such a record, subtracting starttime from it
		/// gives a large negative TimeSpan instead of a duration.
		/// </summary>
		public DateTime	disconnectiontime;
	}
 
	/// <summary>
	/// Shares campaignid, notifynrcrit and notifytimecrit with FULLCRITERIA and adds critteller,
	/// which FULLCRITERIA lacks. Values must be copied field by field between the two, and a
	/// CRITERIA built from a FULLCRITERIA has no source for critteller, so it stays 0 unless set.
	/// </summary>
	public struct CRITERIA
	{
		public int		campaignid;
		public int		notifynrcrit;
		public int		notifytimecrit;
		public int		critteller;
	}

	/// <summary>
	/// Fifteen public fields with no checks. Mode is capitalised here while GEBRUIKERS uses mode,
	/// so matching fields by name across these structs must ignore case or map them by hand.
	/// </summary>
	public struct FULLCRITERIA
	{
		public int		campaignid;
		public string	campaignname;
		public int		Mode;
		public int		priority;
		public int 		notifynrcrit;
		public int		notifytimecrit;
		/// <summary>
		/// The four colour fields and rgbcolor are plain ints. The struct sets no range or format,
		/// so any int is stored exactly as given and an unset colour reads as 0.
		/// </summary>
		public int		greencolourbg;
		public int		greencolourfg;
		public int		redcolourbg;
		public int		redcolourfg;
		public int		rgbcolor;
		/// <summary>
		/// Defaults to false, so a record built without setting this flag reads as not allowing the
		/// change.
		/// </summary>
		public bool		allowuserstochangepreferences;
		public int		visualpriority;
		public int		skilllevel;
		public int		callstrategy;
	}

	/// <summary>
	/// Reuses campaignid, campaignname, rgbcolor and allowuserstochangepreferences from
	/// FULLCRITERIA and adds visible. Like every bool field here, visible is false on a new
	/// instance until it is set.
	/// </summary>
	public struct SCREENQUEUE
	{
		public int		campaignid;
		public string	campaignname;
		public bool		visible;
		public int		rgbcolor;
		public bool		allowuserstochangepreferences;
	}

	/// <summary>
	/// Twelve public fields. The ints state and busystate sit next to a separate statusname string,
	/// and skilllevel sits next to skilldescription. Nothing derives one from the other, so each
	/// field has to be set on its own and they can disagree if only one is updated.
	/// </summary>
	public struct GEBRUIKERS
	{
		public int	agentid;
		public string agentname;
		public int campaignid;
		public string campaignname;
		public int mode;
		public int priority;
		public int state;
		public int busystate;
		public string statusname;
		public int rgbcolor;
		public int skilllevel;
		public string skilldescription;
	}

	/// <summary>
	/// Texts are looked up by position, so entry n here must mean the same as entry n in english,
	/// deutsch, francais and italiano. Some texts repeat on purpose: positions 11 and 12 are both
	/// "Beantwoord", and 24 and 25 are both "Wachtrijcriteria". Each copy keeps its own slot, so
	/// deleting one shifts every later index. For example, removing position 12 would make index 13
	/// return "Gemist" instead of "Zelf&lt;br /&gt;beantwoord" in this array only.
	/// </summary>
	public static string[]	dutch = new string[]{	"Wachtrijen",
													"Status",
													"Criteria",
													"Gebruikers",
													"Naam",
													"Wachttijd",
													"Beller naam",
													"Telefoonnr.",
													"Niemand in de wachtrij",
													"Statistieken",
													"Gemist",
													"Beantwoord",
													"Beantwoord",
													"Zelf<br />beantwoord",
													"Gemist",
													"Gemist",
													"Zelf<br />gemist",
													"&Oslash<br />Spreektijd",
													"Mijn &Oslash<br />spreektijd",
													"Aantal<br />wachtenden",
													"&Oslash<br />Wachttijd",
													"Beschikbare<br />gebruikers",
													"Servicelevel",
													"Alle wachtrijen",
													"Wachtrijcriteria",
													"Wachtrijcriteria",
													"Alarmering",
													"Wachtendencriterium",
													"Wachtcriterium niet actief (Standaard)",
													"Tenminste",
													"wachtenden",
													"of",
													"Direct (Standaard)",
													"Na",
													"na",
													"seconden",
													"of > x sec",
													"Tekst kleur, status <b>neutraal</b>",
													"Icoon kleur, status <b>neutraal</b>",
													"Tekst kleur, status <font color=\"red\">Let op!</font>",
													"Icoon kleur, status <font color=\"red\">Let op!</font>",
													"Naam",
													"Lijn",
													"Vrij",
													"Criteria",
													"Tijdstip",
													"Geen gemiste oproepen",
													"Beschikbaar",
													"Wachttijd",
													"Telefoonnr.",
													"Geen selectie",
													"Geselecteerde wachtrijen",
													"Alle wachtrijen",
													"Beschikbaar",
													"Afwezig",
													"Niet storen",
													"Uitgelogd",
													"Tijdscriterium niet actief",
													"Niet actief",
													"Anoniem",
													"wachtende",
													"Uw VisualGroups omgeving is onvoldoende gelicenseerd om gebruik te maken van de statistiekenfunctionaliteit. Upgrade naar een 'Enhanced' licentie, en probeer het opnieuw.",
													"Gesprekslogboek",
													"Januari",
													"Februari",
													"Maart",
													"April",
													"Mei",
													"Juni",
													"Juli",
													"Augustus",
													"September",
													"Oktober",
													"November",
													"December",
													"Tijdscriterium",
													"Gespreksdistributie",
													"Actief (Standaard)",
													"Ontvang gesprekken eerst",
													"Ontvang gesprekken laatst",
													"Niet actief",
													"Gespreksinformatie",
													"Passief",
													"Bezet",
													"Eerst",
													"Laatst",
													"Wachtcriterium niet actief",
													"Direct",
                                                    "Actief",
													"Deze gebruiker is niet gelicenseerd om gebruik te maken van de VisualGroups functionaliteit. Licenseer deze gebruiker, en probeer het opnieuw."
                                                    , "Deze gebruiker kan geen gebruik maken van VisualGroups, omdat de limiet van de gebruikerslicenties is bereikt. Verhoog het aantal gebruikerslicenties of controleer of het de gebruikerslicenties beschikbaar zijn. "
													, "Nabewerkingtijd"
													, "Nabewerkingtijd actief"
													, "Nabewerkingtijd inactief"
													, "Categoriseer uw gesprek"
													, "Opslaan en stop nabewerkingstijd"
													, "Visuele prioriteit"
													, "Prioriteit"
													, "Eerste in lijst"
													, "Opslaan"
													, "Skill level"
													, "You are exceeding standard wrap-up time"
													, "Hero"
													, "Expert"
													, "Senior"
													, "Junior"
													, "Uw VisualGroups omgeving is onvoldoende gelicenseerd om gebruik te maken van VisualGroups. Installeer een VisualGroups licentie, en probeer het opnieuw."
													, "Uitgelogd"
													, "Beschikbaar"
													, "Bezet"
													, "Geen status"
													, "Afwezig"
													, "Niet storen"
												};


	/// <summary>
	/// Sets the reference length for MAXTEXT: 113 entries at positions 0 to 112. The twelve month
	/// names run in calendar order from 63 (January) to 74 (December). Entries that contain &lt;br
	/// /&gt;, &lt;b&gt; or &lt;font&gt; tags or the &amp;Oslash entity, which a browser shows as Ø,
	/// are HTML fragments. They must be written to the page without HTML encoding, or the tags
	/// appear as literal text. This holds at the same positions in every language array.
	/// </summary>
	public static string[]	english = new string[]{	"Queues",
													"Status",
													"Criteria",
													"Users",
													"Name",
													"Waiting time",
													"Caller name",
													"Phone",
													"No waiting callers",
													"Statistics",
													"Missed",
													"Answered",
													"Answered",
													"Answered<br />by me",
													"Missed",
													"Missed",
													"Missed<br />by me",
													"&Oslash<br />Talk time",
													"My &Oslash<br />talk time",
													"Callers<br />waiting",
													"&Oslash<br />Waiting time",
													"Available<br />users",
													"Service level",
													"All queues",
													"Queue criteria",
													"Queue criteria",
													"Notification",
													"Quantity criterion",
													"No active quantity criterion (Default)",
													"At least",
													"waiting",
													"or",
													"Immediately (Default)",
													"After",
													"after",
													"seconds",
													"or > x sec",
													"Text colour, status <b>normal</b>",
													"Icon colour, status <b>normal</b>",
													"Text colour, status <font color=\"red\">Heads up!</font>",
													"Icon colour, status <font color=\"red\">Heads up!</font>",
													"Name",
													"Line",
													"Idle",
													"Criteria",
													"Time",
													"No missed calls",
													"Idle",
													"Waiting time",
													"Phone number",
													"No selection",
													"Selected queues",
													"All queues",
													"Available",
													"Away", 
													"Do Not Disturb", 
													"Logged out",
													"No active time criterion",
													"Inactive",
													"Anonymous",
													"waiting",
													"You are not sufficiently licensed to use the VisualGroups statistics functionality. Please upgrade to the Enhanced license and try again.",
													"Call Journal",
													"January",
													"February",
													"March",
													"April",
													"May",
													"June",
													"July",
													"August",
													"September",
													"October",
													"November",
													"December",
													"Time criterion",
													"Call dispatch",
													"Active (Default)",
													"Receive calls first",
													"Receive calls last",
													"Not active",
													"Caller information",
													"Passive",
													"Busy",
													"First",
													"Last",
													"No active quantity criterion",
													"Immediately",
													"Active",
													"No license available for this user. Please assign the appropriate license and try again.",
													"User license limit reached. Please make sure that a license is available and order additional licenses if necessary.",
													"Wrap-up time",
													"Wrap-up time active",
													"Wrap-up time inactive",
													"Categorize your call",
													"Save and stop wrap-up time",
													"Visual priority",
													"Priority",
													"First in list",
													"Save",
													"Skill level",
													"You are exceeding standard wrap-up time",
													"Hero",
													"Expert",
													"Senior",
													"Junior",
													"You are not sufficiently licensed to use the VisualGroups functionality. Please install a VisualGroups license and try again.",
													"Logged out",
													"Available",
													"Busy",
													"No status",
													"Away",
													"Do not disturb"
												};


	/// <summary>
	/// Holds 112 here, the last valid index of english. It must stay below the english declaration:
	/// static initialisers in one file of a class run in text order, so moving this line above
	/// english would read Length on a null array and fail the type initialiser. Dutch, French and
	/// Italian also have 113 entries and German has 114, so every index from 0 to 112 is valid in
	/// all five arrays.
	/// </summary>
	public static int		MAXTEXT=english.Length-1;

	/// <summary>
	/// Follows the same positions as english up to 112, then adds one more entry, "Nicht
	/// zugewiesen", at position 113; the trailing comma is legal in a C# array initialiser. To add
	/// a new text, append it at the same position in every array. Because this array already uses
	/// position 113, a text added there in the others must be inserted before the last entry here,
	/// or German would return the wrong string.
	/// </summary>
	public static string[]	deutsch = new string[]{	"Warteschlangen",
													"Status",
													"Kriterien",
													"Benutzer",
													"Name",
													"Wartezeit",
													"Anrufername",
													"Rufnummer",
													"Keine wartenden Anrufer",
													"Statistiken",
													"Verpasst",
													"Angenommen",
													"Angenommen",
													"Persönlich<br />angenommen",
													"Verpasst",
													"Verpasst",
													"Persönlich<br />verpasst",
													"&Oslash<br />Sprechzeit",
													"Meine &Oslash<br />Sprechzeit",
													"Wartende<br />Anrufer",
													"&Oslash<br />Wartezeit",
													"Verfü\u0081gbare<br />Benutzer",
													"Servicelevel",
													"Alle Warteschlangen",
													"Warteschlangenkriterien",
													"Warteschlangenkriterien",
													"Benachrichtigung",
													"Mengenkriterium",
													"Kein Mengenkriterium aktiv (Standard)",
													"Mindestens",
													"wartend",
													"oder",
													"Sofort (Standard)",
													"Nach",
													"nach",
													"Sekunden",
													"oder > x sek",
													"Textfarbe, Status <b>standard</b>",
													"Symbolfarbe, Status <b>standard</b>",
													"Textfarbe, Status <font color=\"red\">Achtung!</font>",
													"Symbolfarbe, Status <font color=\"red\">Achtung!</font>",
													"Name",
													"Leitung",
													"Frei",
													"Kriterien",
													"Zeit",
													"Keine verpassten Anrufe",
													"Frei",
													"Wartezeit",
													"Rufnunmmer",
													"Keine Auswahl",
													"Ausgewählte Warteschlangen",
													"Alle Warteschlangen",
													"Erreichbar",
													"Abwesend",
													"Nicht stören",
													"Abgemeldet",
                                                    "Kein Zeitkriterium aktiv",
                                                    "Nicht aktiv",
                                                    "Anonym",
													"wartend",
													"Die VisualGroups-Statistikfunktion steht Ihnen mit Ihrer aktuellen Lizenz nicht zur Verfü\u0081gung. Erweitern Sie Ihre Lizenz auf VisualGroups Enhanced und versuchen Sie es erneut.",
													"Rufjournal",
													"Januar",
													"Februar",
													"März",
													"April",
													"Mai",
													"Juni",
													"Juli",
													"August",
													"September",
													"Oktober",
													"November",
													"Dezember",
													"Zeitkriterium",
													"Anrufverteilung",
													"Aktiv (Standard)",
													"Anrufe zuerst empfangen",
													"Anrufe zuletzt empfangen",
													"Nicht aktiv",
													"Anrufinformationen",
													"Passiv",
													"Besetzt",
													"Zuerst",
													"Zuletzt",
													"Kein Mengenkriterium aktiv",
													"Sofort",
													"Aktiv",
													"Für den ausgewählten Nutzer ist keine VisualGroups Lizenz verfügbar. Bitte weisen Sie die entsprechende Lizenz zu und versuchen Sie es erneut.",
													"Das Limit an Benutzerlizenzen ist erreicht. Bitte stellen Sie sicher, dass eine Lizenz verfügbar ist und erwerben Sie bei Bedarf zusätzliche Lizenzen.",
													"Nachbearbeitungszeit",
													"Nachbearbeitungszeit aktiv",
													"Nachbearbeitungszeit inaktiv",
													"Kategorisieren Sie Ihr Gespräch",
													"Speichern und Nachbearbeitungszeit stoppen", 
													"Visuelle Priorität",
													"Priorität",
													"Erster in Liste",
													"Speichern",
													"Skill-Level",
													"You are exceeding standard wrap-up time",
													"Hero",
													"Expert",
													"Senior",
													"Junior",
													"VisualGroups steht Ihnen mit Ihrer aktuellen Lizenz nicht zur Verfü\u0081gung. Erweitern Sie Ihre Lizenz auf VisualGroups und versuchen Sie es erneut.",
													"Abgemeldet",
													"Verfügbar",
													"Beschäftigt",
													"Kein Status",
													"Abwesend",
													"Nicht stören",
													"Nicht zugewiesen",
												};

	/// <summary>
	/// Same 113 positions as english. Two groups of status words exist in every array, in different
	/// orders: 53 to 56 read available, away, do not disturb, logged out, while 107 to 112 read
	/// logged out, available, busy, no status, away, do not disturb. So the same offset into each
	/// group gives a different word: index 53 is "Disponible" but 107 is "Déconnecté".
	/// </summary>
	public static string[]	francais = new string[]{	"Files d'attente",
														"Statut",
														"Critère",
														"Utilisateurs",
														"Nom",
														"Temps",
														"Nom de l’appelant",
														"Numéro de téléph",
														"Pas d'appelants en attentes",
														"Statistiques",
														"Manqué",
														"Répondu",
														"Répondu",
														"Répondu<br />par moi",
														"Manqué",
														"Manqué",
														"Manqué<br />par moi",
														"&Oslash Temps<br />de parole",
														"Mon &Oslash<br />temps",
														"Interlocuteurs<br />en attente",
														"&Oslash Temps<br />d'attente",
														"Utilisateurs<br />disponibles",
														"Niveau de service",
														"Toutes les files d'attente",
														"Critère de file",
														"Critère de file",
														"Notification",
														"Critère de quantité",
														"Pas de critère de quantité (Défaut)",
														"Au moins",
														"en attente",
														"ou",
														"Immédiatement (Défaut)",
														"Après",
														"après",
														"secondes",
														"ou > x sec",
														"Couleur de texte, statut <b>normal</b>",
														"Couleur d'icône, statut <b>normal</b>",
														"Couleur de texte, statut <font color=\"red\">Heads up!</font>",
														"Couleur d'icône, statut <font color=\"red\">Heads up!</font>",
														"Nom",
														"Ligne",
														"Au repos",
														"Critère",
														"Heure",
														"Pas d'appels manqués",
														"Au repos",
														"Temps",
														"Numéro de téléphone",
														"Pas de sélection",
														"Files d'attente sélectionnées",
														"Toutes les files d'attente",												
														"Disponible",
														"Absent", 
														"Ne pas déranger", 
														"Déconnecté",
														"Pas de critère de temps",
														"Inactif",
														"Anonyme",
														"en attente",
														"Vous ne disposez pas de la licence suffisante pour utiliser la fonction de statistiques VisualGroups. Veuillez mettre à niveau votre licence et recommencer.",
														"Journal d. appels",
														"Janvier",
														"Février",
														"Mars",
														"Avril",
														"Mai",
														"Juin",
														"Juillet",
														"Août",
														"Septembre",
														"Octobre",
														"Novembre",
														"Décembre",
														"Critère de temps",
														"Répartition des appels",
														"Actif (Défaut)",
														"Recevoir d'abord les appels",
														"Recevoir \u00A0appels en dernier",
														"Non actif",
														"Information de l’appelant",
														"Passif",
														"Occupé",
														"D'abord",
														"Finalement",
														"Pas de critère de quantité",
														"Immédiatement",
														"Actif",
														"Il n'y a pas de licence VisualGroups disponible pour l'utilisateur sélectionné. Veuillez attribuer la licence appropriée et réessayer.",
														"La limite des licences d'utilisation a été atteinte. Veuillez vous assurer qu'une licence est disponible et acheter des licences supplémentaires si nécessaire.",
														"Post-traitement",
														"Post-traitement actif",
														"Post-traitement inactif",
														"Catégorisez votre appel",
														"Sauvegarder et arrêter le temps de post-traitement", 
														"Priorité visuelle",
														"Priorité",
														"Primo in linea",
														"Sauvegarder",
														"Niveau de skill",
														"You are exceeding standard wrap-up time",
														"Hero",
														"Expert",
														"Senior",
														"Junior",
														"Vous ne disposez pas de la licence suffisante pour utiliser VisualGroups. Veuillez mettre à niveau votre licence et recommencer.",
														"Déconnecté",
														"Disponible",
														"Occupé",
														"No status",
														"Absent",
														"Ne pas déranger"

													};

	/// <summary>
	/// Same 113 positions as english, with the month names at 63 to 74 and the licence messages at
	/// 61, 89, 90 and 106 as in the other arrays. An index valid for english returns the matching
	/// Italian entry here. Any entry added elsewhere needs a matching entry at the same position
	/// here too, or every later Italian text shifts by one.
	/// </summary>
	public static string[]	italiano = new string[]{	"Code",
														"Stato",
														"Criteri",
														"Utenti",
														"Nome",
														"Tempo",
														"Nome chiamante",
														"Numero di tel",
														"Nessun chiamante in attesa",
														"Statistiche",
														"Perse",
														"Risposte",
														"Risposte",
														"Risposte<br />da me",
														"Perse",
														"Perse",
														"Perse<br />da me",
														"&Oslash Durata<br />conversazione",
														"Mi &Oslash<br />durata",
														"Chiamanti<br />in attesa",
														"&Oslash Tempo<br />di attesa",
														"Utenti<br />disponibili",
														"Livello servizio",
														"Tutte le code",
														"Criterio coda",
														"Criterio coda",
														"Notifica",
														"Criterio quantità",
														"Nessun criterio quantità (Standard)",
														"Almeno",
														"in attesa",
														"o",
														"Immediatamente (Standard)",
														"Dopo",
														"dopo",														
														"secondi",
														"o > x sec",
														"Colore testo, stato <b>normale</b>",
														"Colore icona, stato <b>normale</b>",
														"Colore testo, stato <colore font=\"rosso\">Heads up!</font>",
														"Colore icona, stato <colore font=\"rosso\">Heads up!</font>",
														"Nome",
														"Linea",
														"Libera",
														"Criteri",
														"Ora",
														"Nessuna chiamata persa",
														"Libera",
														"Tempo",
														"Numero di telefono",
														"Nessuna selezione",
														"Code selezionate",
														"Tutte le code",
														"Disponibile",
														"Assente", 
														"Non disturbare", 
														"Non connesso",
														"Nessun criterio temporale",
														"Inattivo",
														"Anonimo",
														"in attesa",
														"Lei non dispone della licenza per usare la funzione statistica di VisualGroups. Prego aggiornare la licenza e riprovare.",
														"Diario chiamate",
														"Gennaio",
														"Febbraio",
														"Marzo",
														"Aprile",
														"Maggio",
														"Giugno",
														"Luglio",
														"Agosto",
														"Settembre",
														"Ottobre",
														"Novembre",
														"Dicembre",
														"Criterio temporale",
														"Invio di chiamata",
														"Attivo (Standard)",
														"Ricevi prima le chiamate",
														"Chiamate ricevute per ultime",
														"Non attivo",
														"Informatione chiamante",
														"Passivo",
														"Occupato",
														"Iniziale",
														"Alla fine",
														"Nessun criterio quantità",
														"Immediatamente",
														"Attivo",
														"Non esiste una licenza VisualGroups disponibile per l'utente selezionato. Assegnare la licenza appropriata e riprovare.",
														"Il limite delle licenze utente è stato raggiunto. Assicurati che sia disponibile una licenza e acquista licenze aggiuntive se necessario.",
														"Post-elaborazione",
														"Post-elaborazione attivo",
														"Post-elaborazione inattivo",
														"Categorizza la tua chiamata",
														"Salvare e fermare il tempo di post-elaborazione",
														"Priorità visiva",
														"Priorità",
														"Premier en ligne",
														"Salva",
														"Livello di skill",
														"You are exceeding standard wrap-up time",
														"Hero",
														"Expert",
														"Senior",
														"Junior",
														"Lei non dispone della licenza per usare VisualGroups. Prego aggiornare la licenza e riprovare.",
														"Non connesso",
														"Disponibile",
														"Occupato",
														"No status",
														"Assente",
														"Non disturbare"
													};	
}
