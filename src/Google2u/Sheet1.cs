/*
 * Holds the game's interface texts as a fixed table. LocalizeText casts a rowIds value to int to
 * index Rows, then asks that Sheet1Row for the column "EN", "SP" or "FR". Each row is built from
 * its name followed by its English, Spanish and French text.
 */
namespace Google2u
{
// The game's texts, one row per text, in English, Spanish and French.
public static class Sheet1
{
	/// <summary>
	/// Order must match Rows, since a value's position is its row index; for example,
	/// boutique_remove is 17 and reads the last row. Each row's first argument repeats the enum
	/// name, so the pairing can be checked by eye.
	/// </summary>
	public enum rowIds {
		calendar_day, Notifications_1, Notifications_2, Notifications_3, Notifications_4, Notifications_5,
		Notifications_6, Notifications_7, Notifications_8, Sharing_Text_1, Sharing_Text_2, sharing_NewCat,
		LeavingAppText, confirm_GemToCoins, confirm_CoinsToGem, confirm_ItemPurchase, boutique_wear, boutique_remove
	};

	/// <summary>
	/// Eighteen rows for the eighteen enum values. The exchange confirmations carry their rates
	/// (125 coins per gem, 250 coins for a gem) only as text, so these strings must be edited if
	/// the rates change.
	/// </summary>
	public static readonly Sheet1Row[] Rows = {
		new Sheet1Row("calendar_day", "Day", "Día", "Jour"),
		new Sheet1Row("Notifications_1", "Your cat is back from its trip!", "¡Tu gato ha vuelto de su viaje!", "Ton chat est rentré de voyage !"),
		new Sheet1Row("Notifications_2", "Your cat brought something home.", "Tu gato ha traído algo a casa.", "Ton chat a rapporté quelque chose."),
		new Sheet1Row("Notifications_3", "Guess what your cat found?", "¿Adivina qué encontró tu gato?", "Devine ce que ton chat a trouvé ?"),
		new Sheet1Row("Notifications_4", "Your cat is waiting at the door.", "Tu gato te espera en la puerta.", "Ton chat t'attend à la porte."),
		new Sheet1Row("Notifications_5", "A new treasure is waiting in your room.", "Un nuevo tesoro te espera en tu cuarto.", "Un nouveau trésor t'attend dans ta chambre."),
		new Sheet1Row("Notifications_6", "Your cat misses you.", "Tu gato te echa de menos.", "Ton chat s'ennuie de toi."),
		new Sheet1Row("Notifications_7", "Your cat is ready for another trip.", "Tu gato está listo para otro viaje.", "Ton chat est prêt pour un autre voyage."),
		new Sheet1Row("Notifications_8", "Your room is waiting for new things.", "Tu cuarto espera cosas nuevas.", "Ta chambre attend de nouvelles choses."),
		new Sheet1Row("Sharing_Text_1", "Look what my cat brought home!", "¡Mira lo que trajo mi gato!", "Regarde ce que mon chat a rapporté !"),
		new Sheet1Row("Sharing_Text_2", "My room keeps filling up with my cat's finds.", "Mi cuarto se llena con los hallazgos de mi gato.", "Ma chambre se remplit des trouvailles de mon chat."),
		new Sheet1Row("sharing_NewCat", "Meet my new cat:", "Conoce a mi nuevo gato:", "Voici mon nouveau chat :"),
		new Sheet1Row("LeavingAppText", "Do you want to leave?", "¿Quieres salir?", "Veux-tu quitter ?"),
		new Sheet1Row("confirm_GemToCoins", "Exchange 1 gem for 125 coins?", "¿Cambiar 1 gema por 125 monedas?", "Échanger 1 gemme contre 125 pièces ?"),
		new Sheet1Row("confirm_CoinsToGem", "Exchange 250 coins for 1 gem?", "¿Cambiar 250 monedas por 1 gema?", "Échanger 250 pièces contre 1 gemme ?"),
		new Sheet1Row("confirm_ItemPurchase", "Buy this item?", "¿Comprar este artículo?", "Acheter cet article ?"),
		new Sheet1Row("boutique_wear", "Wear", "Usar", "Porter"),
		new Sheet1Row("boutique_remove", "Remove", "Quitar", "Retirer")
	};
}
}
