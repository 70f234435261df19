<?xml version="1.0" encoding="UTF-8"?>
<!-- Placeholder view of the migration report: the properties and one row per event. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/UpgradeLog">
    <html>
      <head><link rel="stylesheet" type="text/css" href="MigrationReport.css" /></head>
      <body>
        <table>
          <xsl:for-each select="Properties/Property">
            <tr><th><xsl:value-of select="@Name" /></th><td><xsl:value-of select="@Value" /></td></tr>
          </xsl:for-each>
        </table>
        <table>
          <tr><th>Project</th><th>File</th><th>Result</th></tr>
          <xsl:for-each select="Event">
            <tr><td><xsl:value-of select="@Project" /></td><td><xsl:value-of select="@Source" /></td><td><xsl:value-of select="@Description" /></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
