/*
 * Holds the cats' localized names and bios as a fixed table that LocalizeText reads. LocalizeText
 * casts a rowIds value to int to pick a row of Rows, then asks that CatsRow for a column id built
 * from a field prefix and a language code.
 */
namespace Google2u
{
// The cats' names and bios, row i for the skin whose sprite name ends in i + 1.
public static class Cats
{
	/// <summary>
	/// Positions must match Rows: Cat_1 is 0 and reads the first row, so a new cat needs an enum
	/// value and a row at the same place. A value past the last row makes the lookup throw
	/// IndexOutOfRangeException.
	/// </summary>
	public enum rowIds { Cat_1, Cat_2, Cat_3, Cat_4, Cat_5, Cat_6, Cat_7, Cat_8, Cat_9, Cat_10, Cat_11, Cat_12 };

	public static readonly CatsRow[] Rows = {
		new CatsRow("Whiskers", "Bigotes", "Moustache", "Loves boxes more than toys.", "Ama las cajas más que los juguetes.", "Préfère les cartons aux jouets."),
		new CatsRow("Mittens", "Mitones", "Mitaine", "Never lets a sock go unstolen.", "Ningún calcetín se le escapa.", "Aucune chaussette ne lui échappe."),
		new CatsRow("Pepper", "Pimienta", "Poivre", "Sneezes at every flower.", "Estornuda ante cada flor.", "Éternue devant chaque fleur."),
		new CatsRow("Biscuit", "Galleta", "Biscuit", "Naps in the warmest spot of the house.", "Duerme en el rincón más cálido de la casa.", "Dort dans le coin le plus chaud de la maison."),
		new CatsRow("Shadow", "Sombra", "Ombre", "Comes and goes without a sound.", "Va y viene sin hacer ruido.", "Va et vient sans un bruit."),
		new CatsRow("Ginger", "Jengibre", "Gingembre", "Chases anything that moves.", "Persigue todo lo que se mueve.", "Poursuit tout ce qui bouge."),
		new CatsRow("Marble", "Mármol", "Marbre", "Sits still for hours by the window.", "Pasa horas quieto junto a la ventana.", "Reste des heures immobile à la fenêtre."),
		new CatsRow("Socks", "Calcetines", "Chaussette", "Wears white paws with pride.", "Luce sus patas blancas con orgullo.", "Porte ses pattes blanches avec fierté."),
		new CatsRow("Pumpkin", "Calabaza", "Citrouille", "Round, orange and always hungry.", "Redondo, naranja y siempre con hambre.", "Rond, orange et toujours affamé."),
		new CatsRow("Luna", "Luna", "Lune", "Only goes out at night.", "Solo sale de noche.", "Ne sort que la nuit."),
		new CatsRow("Tiger", "Tigre", "Tigre", "Thinks he is a lot bigger than he is.", "Se cree mucho más grande de lo que es.", "Se croit bien plus grand qu'il n'est."),
		new CatsRow("Snowball", "Bola de Nieve", "Flocon", "Leaves white fur on everything.", "Deja pelo blanco en todas partes.", "Laisse des poils blancs partout.")
	};
}

public class CatsRow
{
	public string _NAME_EN;
	public string _NAME_SP;
	public string _NAME_FR;
	public string _BIO_EN;
	public string _BIO_SP;
	public string _BIO_FR;

	/// <summary>
	/// Each cell is trimmed of leading and trailing whitespace once, here; a null argument throws
	/// NullReferenceException.
	/// </summary>
	public CatsRow(string __NAME_EN, string __NAME_SP, string __NAME_FR, string __BIO_EN, string __BIO_SP, string __BIO_FR)
	{
		_NAME_EN = __NAME_EN.Trim();
		_NAME_SP = __NAME_SP.Trim();
		_NAME_FR = __NAME_FR.Trim();
		_BIO_EN = __BIO_EN.Trim();
		_BIO_SP = __BIO_SP.Trim();
		_BIO_FR = __BIO_FR.Trim();
	}
	/// <summary>
	/// colID is the field name without its leading underscore, so "BIO_FR" returns _BIO_FR.
	/// Matching is case-sensitive, and any other id, such as "NAME_DE", returns an empty string
	/// instead of failing.
	/// </summary>
	public string GetStringData(string colID)
	{
		switch(colID)
		{
			case "NAME_EN" : return _NAME_EN;
			case "NAME_SP" : return _NAME_SP;
			case "NAME_FR" : return _NAME_FR;
			case "BIO_EN" : return _BIO_EN;
			case "BIO_SP" : return _BIO_SP;
			case "BIO_FR" : return _BIO_FR;
		}
		return string.Empty;
	}
}
}
